using System.Collections.Generic;

/// <summary>
/// An exercise's music: its notes and rests in time order, its time signatures and its tempo in
/// quarters per minute.
/// </summary>
public class Song
{
	public readonly List<LastingEvent> LastingEvents = new List<LastingEvent>();
	public readonly List<TimeSignatureEvent> TimeSignatures = new List<TimeSignatureEvent>();
	public float Bpm;
}
