using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Endless 4/4 measures for the infinite totem, each made of random figures that the player has
/// unlocked and that fill whole beats. Reset forgets them, so the measures after it are new ones.
/// </summary>
public class RandomMeasuresLastingEvents : GameplayLastingEvents
{
	private static readonly TimeSignatureEvent timeSignature = new TimeSignatureEvent(0f, 4, new BeatLength(BeatLengthType.Quarter));
	private readonly List<Measure> measures = new List<Measure>();
	private readonly List<BeatSequenceType> figures = new List<BeatSequenceType> { BeatSequenceType.Quarter1 };

	public RandomMeasuresLastingEvents()
	{
		foreach (var type in BeatSequences.GetSequenceTypes())
		{
			float length = type.GetLengthValue();
			if (length >= 1f && length % 1f == 0f && BeatSequences.IsNoteUnlocked(type) && !figures.Contains(type))
			{
				figures.Add(type);
			}
		}
	}

	public override float GetStartingBpm()
	{
		return Difficulty.Normal.DefaultBpm();
	}

	public override int GetStartingBeatsPerMeasure()
	{
		return timeSignature.BeatsPerMeasure;
	}

	public override bool IsAtLastMeasure()
	{
		return false;
	}

	public override void Reset()
	{
		base.Reset();
		measures.Clear();
	}

	protected override Measure GetMeasure(int index)
	{
		while (measures.Count <= index)
		{
			var measure = new Measure(measures.Count * timeSignature.Length(), timeSignature);
			float left = timeSignature.Length();
			while (left > 0f)
			{
				var fitting = figures.FindAll(f => f.GetLengthValue() <= left);
				var figure = fitting[Random.Range(0, fitting.Count)];
				foreach (var lastingEvent in figure.GetLastingEvents())
				{
					measure.AddForced(lastingEvent);
				}
				left -= figure.GetLengthValue();
			}
			measures.Add(measure);
		}
		return measures[index];
	}
}
