/*
 * Pairs a note length value with its BeatLengthType, deriving either one from the other through
 * BeatLengthTypeExtensions.
 */
using System;

public class BeatLength {
	public float Value;
	public BeatLengthType Type;

    /// <summary>
    /// Value keeps the exact float given, while Type is the nearest entry in the lengths table, so
    /// the two can differ slightly.
    /// </summary>
    public BeatLength(float length) {
		Value = length;
		Type = BeatLengthTypeExtensions.TypeFromFloatValue(length);
	}

	public BeatLength(BeatLengthType type) {
		Value = type.ToFloatValue();
		Type = type;
	}

	/// <summary>
	/// The argument is a note denominator (4 gives Quarter); an unsupported number throws
	/// ArgumentException.
	/// </summary>
	private BeatLength(int powerOfTwo) {
		Type = BeatLengthTypeExtensions.TypeFromPowerOfTwo(powerOfTwo);
		Value = Type.ToFloatValue();
	}

	public static BeatLength CreateFromPowerOfTwo(int powerOfTwo) {
		return new BeatLength(powerOfTwo);
	}

	public override string ToString() {
		return Type.ToString() + " (duration: " + Value + ")";
	}
}
