using System.Collections.Generic;

/// <summary>
/// A rhythm figure: one of the note and rest groups that the exercises are made of, with the
/// events of a measure that form it.
/// </summary>
public class BeatSequence
{
	public BeatSequenceType Type;
	public List<LastingEvent> LastingEvents;
}
