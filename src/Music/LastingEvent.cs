/// <summary>
/// A note or a rest: where it starts and how long it lasts, both in beats (a quarter is 1). In a
/// song the start is the song's time; in a figure's own list it starts from 0.
/// </summary>
public abstract class LastingEvent
{
	public float Time;
	public BeatLength Length;
	public MusicEventType Type;

	protected LastingEvent(float time, BeatLength length, MusicEventType type)
	{
		Time = time;
		Length = length;
		Type = type;
	}

	public float EndTime()
	{
		return Time + Length.Value;
	}
}
