/// <summary>
/// Enumerations for musical content: single note lengths, multi-note rhythm figures, kinds of timed
/// event and note groupings, all with explicit integer values.
/// </summary>
public enum BeatLengthType
{
    /// <summary>
    /// Values run from the shortest length to the longest, and each tuplet variant sits just before
    /// the plain length it divides; None follows Maxima as the last value.
    /// </summary>
    TwoHundredFiftySixth = 0,
    HundredTwentyEighth = 1,
    SixtyFourth = 2,
    ThirtySecond = 3,
    SeptupletSixteenth = 4,
    TripletSixteenth = 5,
    QuintupletSixteenth = 6,
    Sixteenth = 7,
    SeptupletEighth = 8,
    TripletEighth = 9,
    QuintupletEighth = 10,
    Eighth = 11,
    SeptupletQuarter = 12,
    TripletQuarter = 13,
    QuintupletQuarter = 14,
    Quarter = 15,
    Half = 16,
    Whole = 17,
    DoubleWhole = 18,
    Longa = 19,
    Maxima = 20,
    None = 21,
}

public enum BeatSequenceType
{
    Sixteenth1 = 0,
    SixteenthRest1 = 1,
    Eighth1 = 2,
    EighthRest1 = 3,
    Quarter1 = 4,
    QuarterRest1 = 5,
    Eighth2 = 6,
    Sixteenth4 = 7,
    Eighth1Sixteenth2 = 8,
    Sixteenth2Eighth1 = 9,
    TripletEighth3 = 10,
    EighthRest1Eighth1 = 11,
    Half1 = 12,
    HalfRest1 = 13,
    Quarter2 = 14,
    Quarter1Eighth2 = 15,
    Eighth4 = 16,
    Eighth2Quarter1 = 17,
    Eighth1Quarter1Eighth1 = 18,
    Whole1 = 19,
    WholeRest1 = 20,
    Half2 = 21,
    Half1Quarter2 = 22,
    Half1Quarter1Eighth2 = 23,
    Half1Eighth2Quarter1 = 24,
    Quarter2Half1 = 25,
    Quarter4 = 26,
    None = 27,
    UNKNOWN = 28,
    /// <summary>
    /// QuarterNoteHalfNote takes the value after None and UNKNOWN rather than sitting with the
    /// other named figures.
    /// </summary>
    QuarterNoteHalfNote = 29,
}

public enum MusicEventType
{
    /// <summary>
    /// The unlocked-figures screen compares only the first event of a figure against Note; any
    /// other kind takes its rest path.
    /// </summary>
    Note = 0,
    Rest = 1,
    TimeSignature = 2,
    Tempo = 3,
}

public enum UnionType
{
    TwoEighths = 0,
    TripletSixteenths = 1,
    TripletEighths = 2,
    TripletQuarters = 3,
    QuintupletSixteenths = 4,
    QuintupletEighths = 5,
    QuintupletQuarters = 6,
    SeptupletSixteenths = 7,
    SeptupletEighths = 8,
    SeptupletQuarters = 9,
    OneEighthAndTwoSixteenths = 10,
    TwoSixteenthsAndOneEighth = 11,
    FourSixteenths = 12,
    None = 13,
}
