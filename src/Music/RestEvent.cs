/// <summary>
/// A silence between notes.
/// </summary>
public class RestEvent : LastingEvent
{
	public RestEvent(float time, BeatLength length) : base(time, length, MusicEventType.Rest)
	{
	}
}
