/// <summary>
/// A time signature from its start on: BeatsPerMeasure beats of BeatUnitLength each (3/4 is three
/// quarters, 6/8 six eighths).
/// </summary>
public class TimeSignatureEvent
{
	public readonly float Time;
	public readonly int BeatsPerMeasure;
	public readonly BeatLength BeatUnitLength;

	public TimeSignatureEvent(float time, int beatsPerMeasure, BeatLength beatUnitLength)
	{
		Time = time;
		BeatsPerMeasure = beatsPerMeasure;
		BeatUnitLength = beatUnitLength;
	}

	/// <summary>
	/// A measure's length in quarters: 4/4 is 4, 3/4 is 3, 6/8 is 3.
	/// </summary>
	public float Length()
	{
		return BeatsPerMeasure * BeatUnitLength.Value;
	}
}
