/*
 * Maps BeatLengthType values to and from note denominators and beat lengths. Beat lengths come
 * from an ascending table indexed by the enum's integer value, so the enum order and the table
 * order must match. TypeFromFloatValue binary-searches that table for the nearest entry. Tuplets
 * are recognised when ClosestNonTupletType maps them to a different plain type.
 */
using System;
using UnityEngine;

public static class BeatLengthTypeExtensions {
    /// <summary>
    /// There are 21 ascending entries, and entry i is the length of the type whose integer value is
    /// i. The binary search in TypeFromFloatValue depends on this order.
    /// </summary>
    private static readonly float[] lengths = { 
        1.0f/64, 1.0f/32, 1.0f/16, 1.0f/8, 1.0f/7, 1.0f/6, 1.0f/5, 
        1.0f/4, 1.0f/3.5f, 1.0f/3, 1.0f/2.5f, 1.0f/2, 1.0f/1.75f, 
        1.0f/1.5f, 1.0f/1.25f, 1.0f, 2.0f, 4.0f, 8.0f, 16.0f, 32.0f 
    };

    /// <summary>
    /// Triplet, quintuplet and septuplet quarters, eighths and sixteenths map to the plain value
    /// with the same base name. Every other type is returned unchanged.
    /// </summary>
    public static BeatLengthType ClosestNonTupletType(this BeatLengthType type) {
        switch (type) {
            case BeatLengthType.TripletQuarter:
            case BeatLengthType.QuintupletQuarter:
            case BeatLengthType.SeptupletQuarter:
            return BeatLengthType.Quarter;

            case BeatLengthType.TripletEighth:
            case BeatLengthType.QuintupletEighth:
            case BeatLengthType.SeptupletEighth:
            return BeatLengthType.Eighth;

            case BeatLengthType.QuintupletSixteenth:
            case BeatLengthType.SeptupletSixteenth:
            case BeatLengthType.TripletSixteenth:
            return BeatLengthType.Sixteenth;

            default:
            return type;
        }
    }

    /// <summary>
    /// Returns the note denominator, so Eighth gives 8. Tuplets and any unlisted type throw
    /// ArgumentException. TypeFromPowerOfTwo is the inverse.
    /// </summary>
    public static int ToPowerOfTwo(this BeatLengthType type) {
        switch (type) {
        case BeatLengthType.SixtyFourth:
            return 64;
        case BeatLengthType.ThirtySecond:
            return 32;
        case BeatLengthType.Sixteenth:
            return 16;
        case BeatLengthType.Eighth:
            return 8;
        case BeatLengthType.Quarter:
            return 4;
        case BeatLengthType.Half:
            return 2;
        case BeatLengthType.Whole:
            return 1;
        case BeatLengthType.HundredTwentyEighth:
            return 128;
        case BeatLengthType.TwoHundredFiftySixth:
            return 256;
        default:
            throw new ArgumentException();
        }
    }

    /// <summary>
    /// Reads the lengths table at the enum's integer value. A value of 21 or more throws
    /// ArgumentException.
    /// </summary>
    public static float ToFloatValue(this BeatLengthType type) {
        var index = (int)type;
        if (index < lengths.Length) {
            return lengths[index];
        }
        throw new ArgumentException();
    }

    /// <summary>
    /// This is true for exactly the nine tuplet types listed in ClosestNonTupletType, because only
    /// those map to another type.
    /// </summary>
    public static bool IsTuplet(this BeatLengthType type) {
        return type != type.ClosestNonTupletType();
    }

    /// <summary>
    /// Low and high narrow until they are adjacent, and an exact match returns at once. The final
    /// index is then compared with its neighbour on the side where val lies. The closer entry wins,
    /// and a tie goes to the neighbour.
    /// </summary>
    public static BeatLengthType TypeFromFloatValue(float val) {
        var low = 0;
        var high = lengths.Length - 1;
        var index = lengths.Length / 2;
        while (low < high - 1) {
            if (val > lengths[index]) {
                low = index;
            } else if (val < lengths[index]) {
                high = index;
            } else {
                return (BeatLengthType)index;
            }
            index = (high + low) / 2;
        }
        var result = 0;
        // For example, 3.0 passes through indices 10, 15, 17 and 16, and the loop stops with index
        // 16 (2.0). That is exactly as far from 3.0 as 4.0 is, so the tie gives index 17.
        if(val > lengths[index]) {
            // Values beyond the largest entry clamp to the last index, Maxima.
            if (index >= lengths.Length - 1) {
                result = lengths.Length - 1;
            } else if (Mathf.Abs(val - lengths[index]) < Mathf.Abs(val - lengths[index + 1])) {
                result = index;
            } else {
                result = index + 1;
            }
        } else {
            if (index <= 0) {
                result = 0;
            } else if (Mathf.Abs(val - lengths[index]) < Mathf.Abs(val - lengths[index - 1])) {
                result = index;
            } else {
                result = index - 1;
            }
        }
        return (BeatLengthType)result;
    }

    /// <summary>
    /// Inverse of ToPowerOfTwo for 1 through 256. Any other number, including numbers that are not
    /// powers of two, throws ArgumentException.
    /// </summary>
    public static BeatLengthType TypeFromPowerOfTwo(int powerOfTwo) {
        switch (powerOfTwo) {
        case 1:
            return BeatLengthType.Whole;
        case 2:
            return BeatLengthType.Half;
        case 4:
            return BeatLengthType.Quarter;
        case 8:
            return BeatLengthType.Eighth;
        case 16:
            return BeatLengthType.Sixteenth;
        case 32:
            return BeatLengthType.ThirtySecond;
        case 64:
            return BeatLengthType.SixtyFourth;
        case 128:
            return BeatLengthType.HundredTwentyEighth;
        case 256:
            return BeatLengthType.TwoHundredFiftySixth;
        default:
            throw new ArgumentException();
        }
    }
}
