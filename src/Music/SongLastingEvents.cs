/*
 * Loads the current exercise's MIDI file (track 1 only) once, when built, cuts its notes and rests
 * into measures by its time signatures, and serves those fixed measures by index, with the song's
 * tempo and first beats per measure.
 */
using System.Collections.Generic;
using Logic;

/// <summary>
/// The measures of the current exercise's song (Overlord.CurrentExercisePath, its track 1).
/// </summary>
public class SongLastingEvents : GameplayLastingEvents
{
	public readonly Song Song;
	private readonly List<Measure> measures;

	public SongLastingEvents()
	{
		Song = MidiReader.Load("Exercises/" + Overlord.CurrentExercisePath + ".mid", new int[] { 1 });
		measures = Measure.CalculateMeasuresFrom(Song.LastingEvents, Song.TimeSignatures);
	}

	public int GetMeasureCount()
	{
		return measures.Count;
	}

	public override float GetStartingBpm()
	{
		return Song.Bpm;
	}

	public override int GetStartingBeatsPerMeasure()
	{
		return Song.TimeSignatures[0].BeatsPerMeasure;
	}

	public override bool IsAtLastMeasure()
	{
		// With no measures the bound is -1, so any index counts as last.
		return GetCurrentMeasureIndex() >= measures.Count - 1;
	}

	protected override Measure GetMeasure(int index)
	{
		return measures[index];
	}
}
