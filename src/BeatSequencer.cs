/*
 * Recognises rhythmic patterns in a stream of notes and rests by walking a shared prefix tree
 * keyed on each event's length type and whether it is a note. The static constructor builds the
 * tree once from a fixed list of pattern types. Each sequencer instance keeps a set of partial
 * matches that AddToSequence advances one event at a time. Whenever an event ends on a beat
 * boundary, the sequencer emits the longest recorded match and restarts. CalculateSequencesFrom
 * runs a fresh sequencer over one measure's events in order, and the extension class supplies the
 * per-type tables that tree building and match extraction both depend on.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class BeatSequencer
{
	//As the events fill the current sequence, we check the beat sequence tree to determine potential continuations
	private static readonly SequenceNode root;
	/// <summary>
	/// Tree nodes reached by the matches still in progress, with root always first so that a new
	/// match can begin at every event.
	/// </summary>
	private List<SequenceNode> activeSequences;
	//Needed to calculate the BeatSequences after one has been found
	private List<LastingEvent> lastingEvents;

	private TimeSignatureEvent ts;
	private float beatLength;
	/// <summary>
	/// Equals the number of events added so far, which is the index the next event will get in
	/// lastingEvents.
	/// </summary>
	private int currentLastingEventIndex;
	/// <summary>
	/// Best match recorded since the last emission, with None when there is none;
	/// sequenceFoundIndex holds the index of that match's last event.
	/// </summary>
	private BeatSequenceType sequenceFound;
	private int sequenceFoundIndex;
	private int beatStartIndex;

	static BeatSequencer()
	{
		//Creates the beat sequence tree. Shortest beat lengths go last in the search (according to the rules of music theory)
		//ONLY patterns 1-2 beats are valid currently
		root = new SequenceNode();
		// Each listed type becomes a terminal node. Types left out of this list, such as Quarter2
		// or Eighth4, are never reported by AddToSequence even though the extension tables
		// describe them.
		CreateBeatSequenceTree(new BeatSequenceType[]{
			BeatSequenceType.Eighth2,
			BeatSequenceType.Sixteenth4,
			BeatSequenceType.Eighth1Sixteenth2,
			BeatSequenceType.Sixteenth2Eighth1,
			BeatSequenceType.TripletEighth3,
			BeatSequenceType.Eighth1Quarter1Eighth1,
			BeatSequenceType.EighthRest1Eighth1,
			BeatSequenceType.QuarterRest1,
			BeatSequenceType.HalfRest1,
			BeatSequenceType.WholeRest1,
			BeatSequenceType.Quarter1,
			BeatSequenceType.Half1,
			BeatSequenceType.Whole1
		});
	}

	public BeatSequencer(TimeSignatureEvent ts)
	{
		activeSequences = new List<SequenceNode>{ root };
		this.ts = ts;
		// Read once and used later as the modulus for the beat-boundary test.
		beatLength = ts.BeatUnitLength.Value;
		sequenceFound = BeatSequenceType.None;
		sequenceFoundIndex = beatStartIndex = 0;
		lastingEvents = new List<LastingEvent>();
	}

	public BeatSequence AddToSequence(LastingEvent ev)
	{
		//As we add to the current sequence, go down the sequence tree for each
		//active node as long as we find that sequence type in the tree.
		lastingEvents.Add(ev);
		// Starting with root lets the current event also be tried as the first event of a new
		// pattern.
		List<SequenceNode> newSequences = new List<SequenceNode>{ root };
		bool isNoteEvent = ev.Type == MusicEventType.Note;

		// The active list is ordered by depth, from root to the oldest partial match. A deeper
		// node that matches therefore overwrites a shallower one, and the longest pattern ending
		// at this event wins.
		foreach(SequenceNode node in activeSequences)
		{
			SequenceNode next;
			// Notes and rests of the same length follow different children, because the key
			// includes the note flag.
			if(node.TryGetValue(new NodeKey(ev.Length.Type, isNoteEvent), out next))
			{
				// Only terminal nodes carry a type; intermediate prefix nodes hold None.
				if(next.BeatSequenceType != BeatSequenceType.None)
				{
					//We found the longest sequence matching starting from this event
					sequenceFound = next.BeatSequenceType;
					// The counter has not been incremented yet, so this is the index of the
					// current event, the last event of the match.
					sequenceFoundIndex = currentLastingEventIndex;
				}

				// Terminal nodes stay active so longer patterns through them can continue, while
				// nodes with no matching child drop out here.
				newSequences.Add(next);
			}
		}

		activeSequences = newSequences;
		currentLastingEventIndex++;

		//Test for cases where we have to break avoid sequences from crossing beatline (or bar line)
		BeatSequence newSequence = null;
		// With beatLength 1 and ts.Time 0, an eighth ending at 0.5 leaves gapTime 0.5 and is not a
		// boundary. The following eighth ends at 1.0, gives gapTime 0 and triggers emission.
		float gapTime = (ev.EndTime() - ts.Time) % beatLength;
		// The tolerance absorbs float error, and the upper test catches remainders just below a
		// full beat such as 0.9999.
		if(gapTime < 0.001f || gapTime > beatLength - 0.001f)
		{
			// Dropping all partial matches keeps any pattern from spanning the boundary.
			activeSequences = new List<SequenceNode>{root};

			if(sequenceFound != BeatSequenceType.None)
			{
				int eventCount = sequenceFound.GetEventCount();
				// For Eighth2 found at index 1, eventCount is 2 and startIndex is 0, so the range
				// covers events 0 and 1.
				int startIndex = sequenceFoundIndex - eventCount + 1;
				newSequence = new BeatSequence
				{
					Type = sequenceFound,
					LastingEvents = lastingEvents.GetRange(startIndex, eventCount)
				};

				// Clearing the match stops it from being emitted again at a later boundary.
				sequenceFound = BeatSequenceType.None;
				beatStartIndex = currentLastingEventIndex;
			}
			else
			{
				// Events since the previous boundary that matched no pattern are not returned in
				// any sequence.
				beatStartIndex = currentLastingEventIndex; //This is just an estimation
			}
		}

		return newSequence;
	}

	public static List<BeatSequence> CalculateSequencesFrom(Measure measure)
	{
		List<BeatSequence> results = new List<BeatSequence>();
		// Convenience overload that allocates the result list for the caller.
		CalculateSequencesFrom(measure, results);
		return results;
	}

	public static void CalculateSequencesFrom(Measure measure, List<BeatSequence> results)
	{
		if(results == null)
		{
			results = new List<BeatSequence>();
			Debug.LogWarning("Avoid passing unallocated lists to CalculateSequencesFrom. Don't generate garbage pls!");
		}
		// A new sequencer per measure means partial matches and event indices start fresh from the
		// measure's time signature.
		BeatSequencer sequencer = new BeatSequencer(measure.TimeSignature);
		foreach(LastingEvent ev in measure.LastingEvents)
		{
			BeatSequence newSequence = sequencer.AddToSequence(ev);
			// AddToSequence returns null except at beat boundaries where a match exists, so only
			// completed patterns are collected.
			if(newSequence != null) results.Add(newSequence);
		}
	}

	private static void CreateBeatSequenceTree(BeatSequenceType[] types)
	{
		foreach(BeatSequenceType type in types)
		{
			// The two arrays are parallel, with entry i describing the i-th event of the pattern.
			BeatLengthType[] beatLengthTypes = type.GetBeatLengthTypes();
			bool[] isNoteArray = type.GetIsNoteArray();
			SequenceNode currentNode = root;

			for(int i = 0; i < beatLengthTypes.Length; i++)
			{
				NodeKey key = new NodeKey(beatLengthTypes[i], isNoteArray[i]);
				// Patterns that share a prefix share nodes; Eighth2 and Eighth1Sixteenth2 both
				// pass through the same (Eighth, note) child of root.
				if(!currentNode.ContainsKey(key))
				{
					currentNode[key] = new SequenceNode();
				}
				currentNode = currentNode[key];
			}

			// Marks the path end as a match, and a later type with an identical path would replace
			// this marker.
			currentNode.BeatSequenceType = type;
		}
	}

	/// <summary>
	/// Maps a single length type to its one-note pattern and throws for length types not listed,
	/// such as TripletEighth.
	/// </summary>
	private static BeatSequenceType GetBeatSequenceType(BeatLengthType type)
	{
		switch(type)
		{
			case BeatLengthType.Sixteenth:
				return BeatSequenceType.Sixteenth1;
			case BeatLengthType.Eighth:
				return BeatSequenceType.Eighth1;
			case BeatLengthType.Quarter:
				return BeatSequenceType.Quarter1;
			case BeatLengthType.Half:
				return BeatSequenceType.Half1;
			case BeatLengthType.Whole:
				return BeatSequenceType.Whole1;
		}
		throw new ArgumentException("Tried GetBeatSequenceType(" + type + ")");
	}

	/// <summary>
	/// Dictionary key for a tree edge, so equality compares both the length type and the note flag.
	/// </summary>
	private struct NodeKey
	{
		public BeatLengthType Type;
		public bool IsNote;

		public NodeKey(BeatLengthType type, bool isNote)
		{
			Type = type;
			IsNote = isNote;
		}

		public override bool Equals (object obj)
		{
			NodeKey other = (NodeKey)obj;
			return other.Type == Type && IsNote == other.IsNote;
		}

		public override int GetHashCode ()
		{
			// Rest keys are offset in the hash, so a note and a rest of the same length usually
			// land in different buckets; Equals still separates them either way.
			return (int)Type + (IsNote ? 0 : 22);
		}
	}

	/// <summary>
	/// A node is both its map of child edges and a marker that stays None unless a pattern ends
	/// here.
	/// </summary>
	private class SequenceNode : Dictionary<NodeKey, SequenceNode>
	{
		public BeatSequenceType BeatSequenceType = BeatSequenceType.None;
	}
}

public static class BeatSequenceTypeExtensions
{
	/// <summary>
	/// Returns a new array per call, grouped by total pattern length. Rest variants share the
	/// length types of their note counterparts and are told apart only by GetIsNoteArray.
	/// </summary>
	public static BeatLengthType[] GetBeatLengthTypes(this BeatSequenceType type)
	{
		switch(type)
		{
			case BeatSequenceType.Sixteenth1:
			case BeatSequenceType.SixteenthRest1:
				return Enumerable.Repeat(BeatLengthType.Sixteenth, 1).ToArray();
			case BeatSequenceType.Eighth1:
			case BeatSequenceType.EighthRest1:
				return Enumerable.Repeat(BeatLengthType.Eighth, 1).ToArray();
			case BeatSequenceType.Quarter1:
			case BeatSequenceType.QuarterRest1:
				return Enumerable.Repeat(BeatLengthType.Quarter, 1).ToArray();

			case BeatSequenceType.Eighth2:
				return Enumerable.Repeat(BeatLengthType.Eighth, 2).ToArray();
			case BeatSequenceType.Sixteenth4:
				return Enumerable.Repeat(BeatLengthType.Sixteenth, 4).ToArray();
			case BeatSequenceType.Eighth1Sixteenth2:
				return new [] {BeatLengthType.Eighth, BeatLengthType.Sixteenth, BeatLengthType.Sixteenth};
			case BeatSequenceType.Sixteenth2Eighth1:
				return new [] {BeatLengthType.Sixteenth, BeatLengthType.Sixteenth, BeatLengthType.Eighth};
			case BeatSequenceType.TripletEighth3:
				return Enumerable.Repeat(BeatLengthType.TripletEighth, 3).ToArray();
			// Same lengths as Eighth2, so the false first flag in GetIsNoteArray is what separates
			// the two paths in the tree.
			case BeatSequenceType.EighthRest1Eighth1:
				return Enumerable.Repeat(BeatLengthType.Eighth, 2).ToArray();

			case BeatSequenceType.Half1:
			case BeatSequenceType.HalfRest1:
				return Enumerable.Repeat(BeatLengthType.Half, 1).ToArray();
			case BeatSequenceType.Quarter2:
				return Enumerable.Repeat(BeatLengthType.Quarter, 2).ToArray();
			case BeatSequenceType.Quarter1Eighth2:
				return new [] {BeatLengthType.Quarter, BeatLengthType.Eighth, BeatLengthType.Eighth};
			case BeatSequenceType.Eighth4:
				return Enumerable.Repeat(BeatLengthType.Eighth, 4).ToArray();
			case BeatSequenceType.Eighth2Quarter1:
				return new [] {BeatLengthType.Eighth, BeatLengthType.Eighth, BeatLengthType.Quarter};
			case BeatSequenceType.Eighth1Quarter1Eighth1:
				return new [] {BeatLengthType.Eighth, BeatLengthType.Quarter, BeatLengthType.Eighth};

			case BeatSequenceType.Whole1:
			case BeatSequenceType.WholeRest1:
				return Enumerable.Repeat(BeatLengthType.Whole, 1).ToArray();
			case BeatSequenceType.Half2:
				return Enumerable.Repeat(BeatLengthType.Half, 2).ToArray();
			case BeatSequenceType.Half1Quarter2:
				return new [] {BeatLengthType.Half, BeatLengthType.Quarter, BeatLengthType.Quarter};
			case BeatSequenceType.Half1Quarter1Eighth2:
				return new [] {BeatLengthType.Half, BeatLengthType.Quarter, BeatLengthType.Eighth, BeatLengthType.Eighth};
			case BeatSequenceType.Half1Eighth2Quarter1:
				return new [] {BeatLengthType.Half, BeatLengthType.Eighth, BeatLengthType.Eighth, BeatLengthType.Quarter};
			case BeatSequenceType.Quarter2Half1:
				return new [] {BeatLengthType.Quarter, BeatLengthType.Quarter, BeatLengthType.Half};
			case BeatSequenceType.Quarter4:
				return Enumerable.Repeat(BeatLengthType.Quarter, 4).ToArray();
		}
		throw new ArgumentException("Tried GetBeatLengthTypes(" + type + ")");
	}

	/// <summary>
	/// Each returned array must have the same length as GetBeatLengthTypes for that type, because
	/// CreateBeatSequenceTree and GetLastingEvents index both with one counter.
	/// </summary>
	public static bool[] GetIsNoteArray(this BeatSequenceType type)
	{
		switch(type)
		{
			case BeatSequenceType.Sixteenth1:
				return Enumerable.Repeat(true, 1).ToArray();
			case BeatSequenceType.SixteenthRest1:
				return Enumerable.Repeat(false, 1).ToArray();
			case BeatSequenceType.Eighth1:
				return Enumerable.Repeat(true, 1).ToArray();
			case BeatSequenceType.EighthRest1:
				return Enumerable.Repeat(false, 1).ToArray();
			case BeatSequenceType.Quarter1:
				return Enumerable.Repeat(true, 1).ToArray();
			case BeatSequenceType.QuarterRest1:
				return Enumerable.Repeat(false, 1).ToArray();

			case BeatSequenceType.Eighth2:
				return Enumerable.Repeat(true, 2).ToArray();
			case BeatSequenceType.Sixteenth4:
				return Enumerable.Repeat(true, 4).ToArray();
			case BeatSequenceType.Eighth1Sixteenth2:
				return Enumerable.Repeat(true, 3).ToArray();
			case BeatSequenceType.Sixteenth2Eighth1:
				return Enumerable.Repeat(true, 3).ToArray();
			case BeatSequenceType.TripletEighth3:
				return Enumerable.Repeat(true, 3).ToArray();
			case BeatSequenceType.EighthRest1Eighth1:
				return new []{ false, true };

			case BeatSequenceType.Half1:
				return Enumerable.Repeat(true, 1).ToArray();
			case BeatSequenceType.HalfRest1:
				return Enumerable.Repeat(false, 1).ToArray();
			case BeatSequenceType.Quarter2:
				return Enumerable.Repeat(true, 2).ToArray();
			case BeatSequenceType.Quarter1Eighth2:
				return Enumerable.Repeat(true, 3).ToArray();
			case BeatSequenceType.Eighth4:
				return Enumerable.Repeat(true, 4).ToArray();
			case BeatSequenceType.Eighth2Quarter1:
				return Enumerable.Repeat(true, 3).ToArray();
			case BeatSequenceType.Eighth1Quarter1Eighth1:
				return Enumerable.Repeat(true, 3).ToArray();

			case BeatSequenceType.Whole1:
				return Enumerable.Repeat(true, 1).ToArray();
			case BeatSequenceType.WholeRest1:
				return Enumerable.Repeat(false, 1).ToArray();
			case BeatSequenceType.Half2:
				return Enumerable.Repeat(true, 2).ToArray();
			case BeatSequenceType.Half1Quarter2:
				return Enumerable.Repeat(true, 3).ToArray();
			case BeatSequenceType.Half1Quarter1Eighth2:
				return Enumerable.Repeat(true, 4).ToArray();
			case BeatSequenceType.Half1Eighth2Quarter1:
				return Enumerable.Repeat(true, 4).ToArray();
			case BeatSequenceType.Quarter2Half1:
				return Enumerable.Repeat(true, 3).ToArray();
			case BeatSequenceType.Quarter4:
				return Enumerable.Repeat(true, 4).ToArray();
		}
		throw new ArgumentException("Tried GetIsNoteArray(" + type + ")");
	}

	/// <summary>
	/// Must match the array lengths above, since AddToSequence uses it to work out how many events
	/// to slice back from the match's last index.
	/// </summary>
	public static int GetEventCount(this BeatSequenceType type)
	{
		switch(type)
		{
			case BeatSequenceType.Sixteenth1:
			case BeatSequenceType.SixteenthRest1:
			case BeatSequenceType.Eighth1:
			case BeatSequenceType.EighthRest1:
			case BeatSequenceType.Quarter1:
			case BeatSequenceType.QuarterRest1:
			case BeatSequenceType.Half1:
			case BeatSequenceType.HalfRest1:
			case BeatSequenceType.Whole1:
			case BeatSequenceType.WholeRest1:
				return 1;
			case BeatSequenceType.Eighth2:
			case BeatSequenceType.EighthRest1Eighth1:
			case BeatSequenceType.Quarter2:
			case BeatSequenceType.Half2:
				return 2;
			case BeatSequenceType.Eighth1Sixteenth2:
			case BeatSequenceType.Sixteenth2Eighth1:
			case BeatSequenceType.TripletEighth3:
			case BeatSequenceType.Quarter1Eighth2:
			case BeatSequenceType.Eighth2Quarter1:
			case BeatSequenceType.Eighth1Quarter1Eighth1:
			case BeatSequenceType.Half1Quarter2:
			case BeatSequenceType.Quarter2Half1:
				return 3;
			case BeatSequenceType.Sixteenth4:
			case BeatSequenceType.Eighth4:
			case BeatSequenceType.Half1Quarter1Eighth2:
			case BeatSequenceType.Half1Eighth2Quarter1:
			case BeatSequenceType.Quarter4:
				return 4;
		}
		throw new ArgumentException("Tried GetEventCount(" + type + ")");
	}

	/// <summary>
	/// Only single-rest types count as rests, so a mixed pattern such as EighthRest1Eighth1 returns
	/// false.
	/// </summary>
	public static bool IsRest(this BeatSequenceType type)
	{
		switch(type)
		{
			case BeatSequenceType.SixteenthRest1:
			case BeatSequenceType.EighthRest1:
			case BeatSequenceType.QuarterRest1:
			case BeatSequenceType.HalfRest1:
			case BeatSequenceType.WholeRest1:
				return true;
		}
		return false;
	}

	/// <summary>
	/// Eighth2 has length 1, so it maps to QuarterRest1, while Half1Quarter2 has length 4 and maps
	/// to WholeRest1.
	/// </summary>
	public static BeatSequenceType GetRestEquivalentSequence(this BeatSequenceType type)
	{
		float length = type.GetLengthValue();
		// Exact comparison works because GetLengthValue returns these same float literals.
		if(0.25f.Equals(length))
			return BeatSequenceType.SixteenthRest1;
		if(0.5f.Equals(length))
			return BeatSequenceType.EighthRest1;
		if(1f.Equals(length))
			return BeatSequenceType.QuarterRest1;
		if(2f.Equals(length))
			return BeatSequenceType.HalfRest1;
		if(4f.Equals(length))
			return BeatSequenceType.WholeRest1;
		throw new ArgumentException("Tried GetRestEquivalentSequence(" + type + ")");
	}

	/// <summary>
	/// Total pattern length with a quarter counted as 1; Eighth1Sixteenth2 gives 0.5 + 0.25 + 0.25
	/// = 1.
	/// </summary>
	public static float GetLengthValue(this BeatSequenceType type)
	{
		switch(type)
		{
			case BeatSequenceType.Sixteenth1:
			case BeatSequenceType.SixteenthRest1:
				return 0.25f;
			case BeatSequenceType.Eighth1:
			case BeatSequenceType.EighthRest1:
				return 0.5f;
			case BeatSequenceType.Quarter1:
			case BeatSequenceType.QuarterRest1:
			case BeatSequenceType.Eighth2:
			case BeatSequenceType.Sixteenth4:
			case BeatSequenceType.Eighth1Sixteenth2:
			case BeatSequenceType.Sixteenth2Eighth1:
			case BeatSequenceType.TripletEighth3:
			case BeatSequenceType.EighthRest1Eighth1:
				return 1f;
			case BeatSequenceType.Half1:
			case BeatSequenceType.HalfRest1:
			case BeatSequenceType.Quarter2:
			case BeatSequenceType.Quarter1Eighth2:
			case BeatSequenceType.Eighth4:
			case BeatSequenceType.Eighth2Quarter1:
			case BeatSequenceType.Eighth1Quarter1Eighth1:
				return 2f;
			case BeatSequenceType.Whole1:
			case BeatSequenceType.WholeRest1:
			case BeatSequenceType.Half2:
			case BeatSequenceType.Half1Quarter2:
			case BeatSequenceType.Half1Quarter1Eighth2:
			case BeatSequenceType.Half1Eighth2Quarter1:
			case BeatSequenceType.Quarter2Half1:
			case BeatSequenceType.Quarter4:
				return 4f;
		}
		throw new ArgumentException("Tried GetLengthValue(" + type + ")");
	}

	public static string GetSequenceName(this BeatSequenceType type)
	{
		// The lookup key is built from the enum member name, for example "sequence-name-Eighth2".
		return Language.Get("sequence-name-" + type);
	}

	//Used for creating sequence icons
	public static List<LastingEvent> GetLastingEvents(this BeatSequenceType type)
	{
		// Builds one event per pattern entry, turning each into a note or a rest according to the
		// parallel flag array.
		BeatLengthType[] lengths = type.GetBeatLengthTypes();
		bool[] isNote = type.GetIsNoteArray();

		List<LastingEvent> events = new List<LastingEvent>();
		float timeTracker = 0f;
		for(int i = 0; i < lengths.Length; i++)
		{
			BeatLength length = new BeatLength(lengths[i]);
			LastingEvent ev;
			if(isNote[i])
				ev = new NoteEvent(timeTracker, length, 0, 0);
			else
				ev = new RestEvent(timeTracker, length);
			events.Add(ev);

			// Each event starts where the previous one ended. If an eighth's Value is 0.5 and a
			// sixteenth's is 0.25, Eighth1Sixteenth2 gets start times 0, 0.5 and 0.75.
			timeTracker += length.Value;
		}

		return events;
	}
}
