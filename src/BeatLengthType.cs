/// <summary>
/// Ordered shortest to longest; the numeric value indexes the lengths table, so reordering breaks
/// lookups.
/// </summary>
public enum BeatLengthType {
    TwoHundredFiftySixth,
    HundredTwentyEighth,
    SixtyFourth,
    ThirtySecond,
    SeptupletSixteenth,
    TripletSixteenth,
    QuintupletSixteenth,
    Sixteenth,
    SeptupletEighth,
    TripletEighth,
    QuintupletEighth,
    Eighth,
    SeptupletQuarter,
    TripletQuarter,
    QuintupletQuarter,
    Quarter,
    Half,
    Whole,
    DoubleWhole,
    Maxima
}
