using System.Collections.Generic;

/// <summary>
/// One bar of a song: its start, its time signature and the notes and rests that start in it.
/// </summary>
public class Measure
{
	/// <summary>
	/// Events starting this close before a bar line belong to the next measure (float drift of
	/// triplet times).
	/// </summary>
	private const float Tolerance = 0.001f;

	public readonly float Time;
	public readonly TimeSignatureEvent TimeSignature;
	public readonly List<LastingEvent> LastingEvents = new List<LastingEvent>();

	public Measure(float time, TimeSignatureEvent timeSignature)
	{
		Time = time;
		TimeSignature = timeSignature;
	}

	public float Duration()
	{
		return TimeSignature.Length();
	}

	/// <summary>
	/// Appends the event right after the last one (at the measure's start when it is the first),
	/// whether or not it still fits in the measure.
	/// </summary>
	public void AddForced(LastingEvent lastingEvent)
	{
		lastingEvent.Time = LastingEvents.Count == 0 ? Time : LastingEvents.Last().EndTime();
		LastingEvents.Add(lastingEvent);
	}

	/// <summary>
	/// Cuts a song's events, in time order, into measures: each time signature lasts until the next
	/// one, and every event goes to the measure in which it starts.
	/// </summary>
	public static List<Measure> CalculateMeasuresFrom(List<LastingEvent> events, List<TimeSignatureEvent> timeSignatures)
	{
		var measures = new List<Measure>();
		var signatureIndex = 0;
		Measure current = null;
		foreach (var lastingEvent in events)
		{
			while (current == null || lastingEvent.Time > current.Time + current.Duration() - Tolerance)
			{
				float time = current == null ? timeSignatures[0].Time : current.Time + current.Duration();
				while (signatureIndex + 1 < timeSignatures.Count && timeSignatures[signatureIndex + 1].Time < time + Tolerance)
				{
					signatureIndex++;
				}
				current = new Measure(time, timeSignatures[signatureIndex]);
				measures.Add(current);
			}
			current.LastingEvents.Add(lastingEvent);
		}
		return measures;
	}
}
