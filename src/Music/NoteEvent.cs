/// <summary>
/// A played note, with the pitch and velocity that its MIDI note had.
/// </summary>
public class NoteEvent : LastingEvent
{
	public readonly int Pitch;
	public readonly int Velocity;

	public NoteEvent(float time, BeatLength length, int pitch, int velocity) : base(time, length, MusicEventType.Note)
	{
		Pitch = pitch;
		Velocity = velocity;
	}
}
