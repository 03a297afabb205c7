/*
 * Builds wrong-answer variants of a rhythm measure. It splits the measure into beat sequences,
 * changes one of them and rebuilds a Measure from the changed types. Both public entry points
 * share the same accept-and-retry loop. The random path tries swaps and same-duration replacements
 * blindly, while the main-game path first lists every valid change and then picks one. Every
 * replacement comes from weighted tables, filtered by a locked set that is fixed at construction
 * from the active profile's level. A candidate is dropped if it matches an earlier one type for
 * type, or if it places the same rest at the same time with different rest types.
 */
using Functional;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class MeasureAlternativesGenerator {

    /// <summary>
    /// Types that no replacement may introduce; AddIfUnlocked consults this set, so every duration
    /// table below is filtered by it.
    /// </summary>
    private HashSet<BeatSequenceType> locked;

    public MeasureAlternativesGenerator() {
        // The level is read once here, so a level change after construction does not reach this
        // instance; a new generator is needed to pick up newly unlocked types.
        locked = GetLockedSequences();
    }

    /// <summary>
    /// Generates alternatives for a measure to be used in music exercises.
    /// </summary>
    /// <param name="measure">Original measure (first alternative).</param>
    /// <param name="nAlternatives">Number of alternatives to create (original one not included!).</param>
    /// <returns>Measure versions</returns>
    public List<Measure> GenerateRandomAlternatives(Measure measure, int nAlternatives) {
        var altered = new List<List<BeatSequence>>();

        var count = 0;
        // Each pass makes one attempt, and count rises on every attempt whether or not it was
        // accepted; with nAlternatives of zero or less the loop never runs and an empty list comes
        // back.
        while (altered.Count < nAlternatives) {
            var sequences = GenerateRandomAlternative(measure);
            // Each candidate is checked against every alternative already accepted.
            // SequenceListsAreEqual runs first and throws on a length mismatch, so both lists must
            // keep the sequence count, which swaps and replacements leave unchanged.
            if (sequences != null && altered.All(alt => !SequenceListsAreEqual(sequences, alt) && !SequenceListsHaveEquivalentRests(sequences, alt))) {
                altered.Add(sequences);
            }
            // More than 50 attempts throws, with the measure's sequences spelled out by
            // GetStringSequences in the message.
            if (++count > 50) {
                throw new Exception(String.Format("Loop detected while generating {0} alternatives for {1}", nAlternatives, GetStringSequences(BeatSequencer.CalculateSequencesFrom(measure))));
            }
        }

        // Each accepted list is rebuilt into a fresh Measure; the original measure itself is not
        // part of the result.
        return altered.Map(a => ConvertToMeasure(a, measure)).ToList();
    }

    private List<BeatSequence> GenerateRandomAlternative(Measure measure) {
        // Computed from the measure on each call; the swap or replacement below is made in place
        // on this list.
        var sequences = BeatSequencer.CalculateSequencesFrom(measure);

        var tries = 0;
        while (true) {
            // The check runs before each try, so tries 0 through 10 proceed and the twelfth pass
            // returns null: eleven attempts at most.
            if (tries++ > 10) {
                return null;
            }

            // About 37.5% of tries replace one sequence and the rest swap two neighbours.
            var randomMethod = UnityEngine.Random.value < 0.375f ? RandomMethod.SameDuration : RandomMethod.Exchange;
            switch (randomMethod) {
                case RandomMethod.Exchange: {
                        // The int overload of Random.Range excludes its maximum, so the index runs
                        // from 0 to Count - 2; equal neighbours are not swapped because the swap
                        // would change nothing.
                        int rndIndex = UnityEngine.Random.Range(0, sequences.Count - 1);
                        // Also covers a single-sequence measure, where the empty range gives 0 and
                        // there is no right neighbour.
                        if (rndIndex + 1 < sequences.Count && sequences[rndIndex].Type != sequences[rndIndex + 1].Type) {
                            var temp = sequences[rndIndex];
                            sequences[rndIndex] = sequences[rndIndex + 1];
                            sequences[rndIndex + 1] = temp;
                            return sequences;
                        }
                        break;
                    }
                case RandomMethod.SameDuration: {
                        // Any position may be picked here, rests and the last sequence included,
                        // unlike the main-game path; a type missing from the duration table makes
                        // GetRandomEquivalentInDuration throw.
                        int rndIndex = UnityEngine.Random.Range(0, sequences.Count);
                        var newType = GetRandomEquivalentInDuration(sequences[rndIndex].Type);
                        // None means every listed replacement is locked, so this try is spent and
                        // the loop goes on.
                        if (newType != BeatSequenceType.None) {
                            sequences[rndIndex].Type = newType;
                            return sequences;
                        }
                        break;
                    }
            }
        }
    }

    public List<Measure> GenerateAlternativesForMainGame(Measure measure, int nAlternatives) {
        var altered = new List<List<BeatSequence>>();

        var count = 0;
        while (altered.Count < nAlternatives) {
            // Unlike the random path, this draws only from changes already known to be possible
            // for the measure.
            var sequences = GenerateMainGameAlternativeTo(measure);
            // As in the random path, a measure with no candidate gives null, and a null or a
            // duplicate costs one of the 50 tries.
            if (sequences != null && altered.All(alt => !SequenceListsAreEqual(sequences, alt) && !SequenceListsHaveEquivalentRests(sequences, alt))) {
                altered.Add(sequences);
            }
            if (++count > 50) {
                throw new Exception(String.Format("Loop detected while generating {0} alternatives for {1}", nAlternatives, GetStringSequences(BeatSequencer.CalculateSequencesFrom(measure))));
            }
        }

        return altered.Map(a => ConvertToMeasure(a, measure)).ToList();
    }

    /// <summary>
    /// Produces text such as "Quarter1, QuarterRest1 (rest), " with a trailing separator, used only
    /// in the loop exceptions; a sequence is marked as a rest by its first lasting event alone.
    /// </summary>
    private string GetStringSequences(List<BeatSequence> sequences) {
        var builder = new StringBuilder();
        for (int i = 0; i < sequences.Count; i++) {
            var seq = sequences[i];
            var strSeq = seq.Type.ToString();
            if (seq.LastingEvents[0].Type == MusicEventType.Rest) {
                strSeq = strSeq + " (rest)";
            }
            builder.Append(strSeq + ", ");
        }
        return builder.ToString();
    }

    /// <summary>
    /// Compares types by position only; lists of different lengths are treated as a caller error
    /// and throw.
    /// </summary>
    private bool SequenceListsAreEqual(List<BeatSequence> list1, List<BeatSequence> list2) {
        if (list1.Count != list2.Count) {
            throw new ArgumentException("list1.Count != list2.Count");
        }

        for (int i = 0; i < list1.Count; ++i) {
            if (list1[i].Type != list2[i].Type) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns true when list1 has a run of consecutive rests that list2 matches in start time and
    /// total length but spells with different rest types; the callers then reject the candidate.
    /// Example: in list1, two rests of length 1 at time 1; in list2, one rest of length 2 at time
    /// 1. HasRestsAtTime finds the match, AreRestsTheSame sees differing types, and the result is
    /// true.
    /// </summary>
    private bool SequenceListsHaveEquivalentRests(List<BeatSequence> list1, List<BeatSequence> list2) {
        // time is the start of the current sequence; startTime, rest, firstRestIndex and restCount
        // describe the rest run being collected.
        var time = 0f;
        var startTime = 0f;
        var rest = 0f;
        var firstRestIndex = 0;
        var restCount = 0;

        for (int i = 0; i < list1.Count; ++i) {
            var type = list1[i].Type;
            if (!type.IsRest()) {
                // A note after a run closes that run, so the run is compared with list2 before the
                // counters reset.
                if (rest > 0f) {
                    int otherStart;
                    if (HasRestsAtTime(list2, startTime, rest, out otherStart)) {
                        if (!AreRestsTheSame(list1, firstRestIndex, restCount, list2, otherStart)) {
                            return true;
                        }
                    }
                    // Reset whether or not list2 matched, so the next rest opens a new run at the
                    // current time.
                    rest = 0f;
                }
            } else {
                // A rest total of zero means no run is open; this relies on every rest type having
                // a positive length.
                if (rest == 0f) {
                    startTime = time;
                    firstRestIndex = i;
                    restCount = 0;
                }
                restCount++;
                rest += type.GetLengthValue();
            }
            time += type.GetLengthValue();
        }
        int otherRestStart;
        // A run that reaches the end of list1 is never closed by a note, so it is checked here.
        if (rest > 0f && HasRestsAtTime(list2, startTime, rest, out otherRestStart) && !AreRestsTheSame(list1, firstRestIndex, restCount, list2, otherRestStart)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Compares count types position by position; if list2 ends first, the remaining types go
    /// unchecked and the runs count as the same.
    /// </summary>
    private bool AreRestsTheSame(List<BeatSequence> list1, int index1, int count, List<BeatSequence> list2, int index2) {
        for (int i = 0; i < count; ++i) {
            if (index2 + i >= list2.Count) {
                break;
            }
            var type1 = list1[index1 + i].Type;
            var type2 = list2[index2 + i].Type;
            if (type1 != type2) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Checks that a sequence boundary in list falls on startTime and that consecutive rests from
    /// there add up to duration, comparing floats within 0.001. startIndex has meaning only when
    /// the result is true.
    /// </summary>
    private bool HasRestsAtTime(List<BeatSequence> list, float startTime, float duration, out int startIndex) {
        var time = 0f;
        var listIndex = 0;
        startIndex = -1;
        // A start near zero begins the rest search at index 0 without walking the list.
        if (startTime > 0.001f) {

            for (listIndex = 0; listIndex < list.Count; ++listIndex) {
                var type = list[listIndex].Type;
                time += type.GetLengthValue();
                // The running end time passed startTime, so startTime falls inside a sequence and
                // no run can start there.
                if (time > startTime + 0.001f) {
                    return false;
                }
                // listIndex now names the sequence that ends at startTime, and the increment below
                // moves to the one that starts there. Example: with lengths 1, 1 and 2 and
                // startTime 2, the loop breaks at index 1 and the search begins at index 2.
                if (time > startTime - 0.001f) {
                    break;
                }
            }

            // Reached when every sequence ends before startTime.
            if (listIndex >= list.Count) {
                return false;
            }
            listIndex++;
        }

        startIndex = listIndex;
        var currentRest = 0f;
        for (; listIndex < list.Count; ++listIndex) {
            var type = list[listIndex].Type;
            if (!type.IsRest()) {
                break;
            }
            currentRest += type.GetLengthValue();
            // Succeeds as soon as the sum matches, even if more rests follow; a sum that skips
            // past duration can no longer match, and a note ends the run with false.
            if (currentRest > duration - 0.001f && currentRest < duration + 0.001f) {
                return true;
            }
        }

        return false;
    }

    private List<BeatSequence> GenerateMainGameAlternativeTo(Measure measure) {
        // Every candidate is collected before anything changes.
        var sequences = BeatSequencer.CalculateSequencesFrom(measure);

        var alternatives = new Dictionary<RandomMethod, List<Alternative>> {
            { RandomMethod.Exchange, AlternativesUsingSwitchAdjacent(sequences) },
            { RandomMethod.SameDuration, AlternativesUsingReplaceWithSameDuration(sequences) },
        };

        // Neither a swap nor a replacement: no alternative to this measure at this level.
        if (alternatives.Values.All(list => list.Count == 0)) {
            return null;
        }

        // Only methods with at least one candidate enter the draw, so the chosen method always has
        // a list to pick from.
        var chosen = ChooseRandomMethod(alternatives);

        switch (chosen) {
            case RandomMethod.Exchange:
                SwitchAdjacent(sequences, alternatives[RandomMethod.Exchange]);
                break;
            case RandomMethod.SameDuration:
                ReplaceWithSameDuration(sequences, alternatives[RandomMethod.SameDuration]);
                break;
        }

        // The list comes back changed in place by the applied swap or replacement.
        return sequences;
    }

    /// <summary>
    /// Weights are 50 for a swap and 30 for a replacement, about 62.5% against 37.5% when both are
    /// possible.
    /// </summary>
    private static RandomMethod ChooseRandomMethod(Dictionary<RandomMethod, List<Alternative>> alternatives) {
        var chances = new List<RandomMethodChance>();
        if (alternatives[RandomMethod.Exchange].Count > 0) {
            chances.Add(new RandomMethodChance { Type = RandomMethod.Exchange, Weight = 50f });
        }
        if (alternatives[RandomMethod.SameDuration].Count > 0) {
            chances.Add(new RandomMethodChance { Type = RandomMethod.SameDuration, Weight = 30f });
        }
        return WeightedRandom.Choose(chances, e => e.Weight).Type;
    }

    private HashSet<BeatSequenceType> GetLockedSequences() {
        // Locks pile up downward: each threshold locks a group for every level below it. Example:
        // at level 3 the groups for below 8, 7, 6, 5 and 4 are locked, while Sixteenth4 and the
        // groups after it are free; at level 8 or more only Sixteenth1 remains locked.
        var level = UserProfile.Active.Level;
        var lockedTypes = new HashSet<BeatSequenceType>();
        // Always locked.
        lockedTypes.Add(BeatSequenceType.Sixteenth1);
        if (level < 8) {
            lockedTypes.Add(BeatSequenceType.Eighth1);
            lockedTypes.Add(BeatSequenceType.EighthRest1);
            lockedTypes.Add(BeatSequenceType.EighthRest1Eighth1);
        }
        if (level < 7) {
            lockedTypes.Add(BeatSequenceType.Eighth1Quarter1Eighth1);
        }
        if (level < 6) {
            lockedTypes.Add(BeatSequenceType.Whole1);
            lockedTypes.Add(BeatSequenceType.WholeRest1);
        }
        if (level < 5) {
            lockedTypes.Add(BeatSequenceType.TripletEighth3);
        }
        if (level < 4) {
            lockedTypes.Add(BeatSequenceType.Eighth1Sixteenth2);
            lockedTypes.Add(BeatSequenceType.Sixteenth2Eighth1);
        }
        if (level < 3) {
            lockedTypes.Add(BeatSequenceType.Sixteenth4);
        }
        if (level < 2) {
            lockedTypes.Add(BeatSequenceType.Eighth2);
            lockedTypes.Add(BeatSequenceType.Quarter1Eighth2);
            lockedTypes.Add(BeatSequenceType.Eighth4);
            lockedTypes.Add(BeatSequenceType.Eighth2Quarter1);
            lockedTypes.Add(BeatSequenceType.Half1Quarter1Eighth2);
            lockedTypes.Add(BeatSequenceType.Half1Eighth2Quarter1);
        }
        if (level < 1) {
            lockedTypes.Add(BeatSequenceType.Quarter1);
            lockedTypes.Add(BeatSequenceType.QuarterRest1);
            lockedTypes.Add(BeatSequenceType.Half1);
            lockedTypes.Add(BeatSequenceType.HalfRest1);
            lockedTypes.Add(BeatSequenceType.Quarter2);
            lockedTypes.Add(BeatSequenceType.Half2);
            lockedTypes.Add(BeatSequenceType.Half1Quarter2);
            lockedTypes.Add(BeatSequenceType.Quarter4);
            lockedTypes.Add(BeatSequenceType.Quarter2Half1);
        }
        return lockedTypes;
    }

    private List<Alternative> AlternativesUsingSwitchAdjacent(List<BeatSequence> sequences) {
        var alternatives = new List<Alternative>();
        // The left index stops at Count - 3, so the last sequence never takes part in a swap, and
        // two or fewer sequences give no candidate. Example: four sequences give the pairs (0,1)
        // and (1,2) only.
        for (int i = 0; i < sequences.Count - 2; ++i) {
            if (sequences[i].Type != sequences[i + 1].Type) {
                // The stored type is the neighbour's; SwitchAdjacent uses only the index.
                alternatives.Add(new Alternative(i, sequences[i + 1].Type));
            }
        }
        return alternatives;
    }

    private void SwitchAdjacent(List<BeatSequence> sequences, List<Alternative> alternatives) {
        // Each candidate is equally likely, since the int Random.Range excludes its maximum.
        int index = alternatives[UnityEngine.Random.Range(0, alternatives.Count)].Index;
        // Switch.
        var temp = sequences[index];
        sequences[index] = sequences[index + 1];
        sequences[index + 1] = temp;
    }

    private List<Alternative> AlternativesUsingReplaceWithSameDuration(List<BeatSequence> sequences) {
        var alternatives = new List<Alternative>();

        for (int i = 0; i < sequences.Count - 1; ++i) {
            // Rests are never replaced here, so this path changes only note sequences.
            if (sequences[i].LastingEvents[0].Type == MusicEventType.Rest) {
                continue;
            }

            // The replacement is drawn now, while candidates are built, so each position offers
            // one fixed choice; a note type missing from the table throws ArgumentException.
            var type = GetRandomEquivalentInDuration(sequences[i].Type);
            if (type != BeatSequenceType.None) {
                alternatives.Add(new Alternative(i, type));
            }
        }

        // Needs at least one sequence. The last position never throws, because its table returns
        // None for the types it does not list.
        var last = GetRandomLengthEquivalentForLastEvent(sequences[sequences.Count - 1].Type);
        if (last != BeatSequenceType.None) {
            alternatives.Add(new Alternative(sequences.Count - 1, last));
        }

        return alternatives;
    }

    private void ReplaceWithSameDuration(List<BeatSequence> sequences, List<Alternative> alternatives) {
        // Picks uniformly among candidates and overwrites that position's type in place.
        var chosen = alternatives[UnityEngine.Random.Range(0, alternatives.Count)];
        sequences[chosen.Index].Type = chosen.Type;
    }

    private Measure ConvertToMeasure(List<BeatSequence> sequences, Measure original) {
        // Starts at time 0 with the original time signature and takes events from each type's
        // GetLastingEvents, so the swapped or replaced types alone define the new measure.
        var measure = new Measure(0f, original.TimeSignature);
        foreach (var seq in sequences) {
            foreach (var evt in seq.Type.GetLastingEvents()) {
                measure.AddForced(evt);
            }
        }
        return measure;
    }

    private BeatSequenceType GetRandomEquivalentInDuration(BeatSequenceType type) {
        // Weights count only relative to the other entries in one call, and entries for locked
        // types are dropped before the draw. Example: for Quarter1 with nothing locked, the
        // weights are 100, 25, 50, 50 and 50, so Eighth2 holds 100 of 275; at level 1 all five are
        // locked and the result is None.
        var chances = new List<BeatSequenceTypeChance>();
        switch (type) {
            case BeatSequenceType.Quarter1:
                AddIfUnlocked(chances, 100f, BeatSequenceType.Eighth2);
                AddIfUnlocked(chances, 25f, BeatSequenceType.Sixteenth4);
                AddIfUnlocked(chances, 50f, BeatSequenceType.Eighth1Sixteenth2);
                AddIfUnlocked(chances, 50f, BeatSequenceType.Sixteenth2Eighth1);
                AddIfUnlocked(chances, 50f, BeatSequenceType.TripletEighth3);
                break;
            case BeatSequenceType.QuarterRest1:
                AddIfUnlocked(chances, 50f, BeatSequenceType.Eighth2);
                AddIfUnlocked(chances, 100f, BeatSequenceType.Quarter1);
                // Rest on offbeat 
                AddIfUnlocked(chances, 100f, BeatSequenceType.EighthRest1Eighth1);
                break;
            case BeatSequenceType.Eighth2:
                AddIfUnlocked(chances, 100f, BeatSequenceType.Quarter1);
                AddIfUnlocked(chances, 50f, BeatSequenceType.Sixteenth4);
                AddIfUnlocked(chances, 100f, BeatSequenceType.Eighth1Sixteenth2);
                AddIfUnlocked(chances, 100f, BeatSequenceType.Sixteenth2Eighth1);
                AddIfUnlocked(chances, 100f, BeatSequenceType.TripletEighth3);
                // Rest on offbeat 
                AddIfUnlocked(chances, 100f, BeatSequenceType.EighthRest1Eighth1);
                break;
            case BeatSequenceType.EighthRest1Eighth1:
                AddIfUnlocked(chances, 100f, BeatSequenceType.Eighth2);
                AddIfUnlocked(chances, 50f, BeatSequenceType.Quarter1);
                AddIfUnlocked(chances, 50f, BeatSequenceType.Eighth1Sixteenth2);
                AddIfUnlocked(chances, 50f, BeatSequenceType.Sixteenth2Eighth1);
                break;
            case BeatSequenceType.Sixteenth4:
                AddIfUnlocked(chances, 25f, BeatSequenceType.Quarter1);
                AddIfUnlocked(chances, 50f, BeatSequenceType.Eighth2);
                AddIfUnlocked(chances, 100f, BeatSequenceType.Eighth1Sixteenth2);
                AddIfUnlocked(chances, 100f, BeatSequenceType.Sixteenth2Eighth1);
                AddIfUnlocked(chances, 100f, BeatSequenceType.TripletEighth3);
                AddIfUnlocked(chances, 25f, BeatSequenceType.EighthRest1Eighth1);
                break;
            case BeatSequenceType.Eighth1Sixteenth2:
                AddIfUnlocked(chances, 50f, BeatSequenceType.Quarter1);
                AddIfUnlocked(chances, 100f, BeatSequenceType.Eighth2);
                AddIfUnlocked(chances, 100f, BeatSequenceType.Sixteenth4);
                AddIfUnlocked(chances, 200f, BeatSequenceType.Sixteenth2Eighth1);
                AddIfUnlocked(chances, 200f, BeatSequenceType.TripletEighth3);
                // Rest on offbeat
                AddIfUnlocked(chances, 50f, BeatSequenceType.EighthRest1Eighth1);
                break;
            case BeatSequenceType.Sixteenth2Eighth1:
                AddIfUnlocked(chances, 50f, BeatSequenceType.Quarter1);
                AddIfUnlocked(chances, 100f, BeatSequenceType.Eighth2);
                AddIfUnlocked(chances, 100f, BeatSequenceType.Sixteenth4);
                AddIfUnlocked(chances, 200f, BeatSequenceType.Eighth1Sixteenth2);
                AddIfUnlocked(chances, 200f, BeatSequenceType.TripletEighth3);
                // Rest on offbeat
                AddIfUnlocked(chances, 50f, BeatSequenceType.EighthRest1Eighth1);
                break;
            case BeatSequenceType.TripletEighth3:
                AddIfUnlocked(chances, 50f, BeatSequenceType.Quarter1);
                AddIfUnlocked(chances, 100f, BeatSequenceType.Eighth2);
                AddIfUnlocked(chances, 100f, BeatSequenceType.Sixteenth4);
                AddIfUnlocked(chances, 200f, BeatSequenceType.Eighth1Sixteenth2);
                AddIfUnlocked(chances, 200f, BeatSequenceType.Sixteenth2Eighth1);
                // Rest on offbeat
                AddIfUnlocked(chances, 50f, BeatSequenceType.EighthRest1Eighth1);
                break;
            case BeatSequenceType.Half1:
                AddIfUnlocked(chances, 100f, BeatSequenceType.Quarter2);
                AddIfUnlocked(chances, 50f, BeatSequenceType.Quarter1Eighth2);
                AddIfUnlocked(chances, 25f, BeatSequenceType.Eighth4);
                AddIfUnlocked(chances, 50f, BeatSequenceType.Eighth2Quarter1);
                AddIfUnlocked(chances, 50f, BeatSequenceType.Eighth1Quarter1Eighth1);
                AddIfUnlocked(chances, 50f, BeatSequenceType.HalfRest1);
                break;
            case BeatSequenceType.HalfRest1:
                AddIfUnlocked(chances, 50f, BeatSequenceType.Quarter2);
                AddIfUnlocked(chances, 100f, BeatSequenceType.Half1);
                break;
            case BeatSequenceType.Eighth1Quarter1Eighth1:
                AddIfUnlocked(chances, 50f, BeatSequenceType.Quarter2);
                AddIfUnlocked(chances, 100f, BeatSequenceType.Quarter1Eighth2);
                AddIfUnlocked(chances, 50f, BeatSequenceType.Eighth4);
                AddIfUnlocked(chances, 100f, BeatSequenceType.Eighth2Quarter1);
                AddIfUnlocked(chances, 25f, BeatSequenceType.Half1);
                break;
            case BeatSequenceType.Whole1:
                AddIfUnlocked(chances, 100f, BeatSequenceType.Half2);
                AddIfUnlocked(chances, 50f, BeatSequenceType.Half1Quarter2);
                AddIfUnlocked(chances, 25f, BeatSequenceType.Half1Quarter1Eighth2);
                AddIfUnlocked(chances, 25f, BeatSequenceType.Half1Eighth2Quarter1);
                AddIfUnlocked(chances, 25f, BeatSequenceType.Quarter4);
                AddIfUnlocked(chances, 50f, BeatSequenceType.Quarter2Half1);
                AddIfUnlocked(chances, 50f, BeatSequenceType.WholeRest1);
                break;
            case BeatSequenceType.WholeRest1:
                AddIfUnlocked(chances, 50f, BeatSequenceType.Half2);
                AddIfUnlocked(chances, 100f, BeatSequenceType.Whole1);
                break;
            // Any type not listed, such as Half2 or Quarter1Eighth2, throws rather than returning
            // None.
            default:
                throw new ArgumentException("Tried GetRandomEquivalentInDuration(" + type + ")");
        }
        return ChooseRandomFrom(chances);
    }

    private BeatSequenceType GetRandomLengthEquivalentForLastEvent(BeatSequenceType type) {
        // Only Half1 and Whole1 have a last-position table, with fewer options than the general
        // one; every other type gives None, so for those types the last sequence has no
        // replacement.
        var chances = new List<BeatSequenceTypeChance>();
        switch (type) {
            case BeatSequenceType.Half1:
                AddIfUnlocked(chances, 100f, BeatSequenceType.Quarter2);
                AddIfUnlocked(chances, 50f, BeatSequenceType.Eighth2Quarter1);
                break;
            case BeatSequenceType.Whole1:
                AddIfUnlocked(chances, 100f, BeatSequenceType.Half2);
                AddIfUnlocked(chances, 35f, BeatSequenceType.Half1Quarter2);
                AddIfUnlocked(chances, 20f, BeatSequenceType.Half1Eighth2Quarter1);
                AddIfUnlocked(chances, 20f, BeatSequenceType.Quarter4);
                AddIfUnlocked(chances, 35f, BeatSequenceType.Quarter2Half1);
                break;
            default:
                return BeatSequenceType.None;
        }
        return ChooseRandomFrom(chances);
    }

    private void AddIfUnlocked(List<BeatSequenceTypeChance> chances, float chance, BeatSequenceType type) {
        // A type is offered only if it is not in the locked set built at construction.
        if (!locked.Contains(type)) {
            chances.Add(new BeatSequenceTypeChance { Type = type, Weight = chance });
        }
    }

    private BeatSequenceType ChooseRandomFrom(List<BeatSequenceTypeChance> chances) {
        // None is the value every caller checks to mean that no replacement exists.
        if (chances.Count == 0) {
            return BeatSequenceType.None;
        }

        var choice = WeightedRandom.Choose(chances, e => e.Weight);
        // A pick with zero weight is treated as an error and throws.
        if (choice.Weight == 0f) {
            throw new ArgumentException("Warning! No valid type returned in 'ChooseRandomFrom'!");
        }

        return choice.Type;
    }

    /// <summary>
    /// Exchange swaps two neighbouring sequences; SameDuration replaces one sequence with a type
    /// from the duration tables.
    /// </summary>
    private enum RandomMethod {
        Exchange,
        SameDuration,
    }

    private struct RandomMethodChance {
        public RandomMethod Type;
        public float Weight;
    }
    private struct BeatSequenceTypeChance {
        public BeatSequenceType Type;
        public float Weight;
    }

    /// <summary>
    /// One possible change: the position to alter and the type involved.
    /// </summary>
    private struct Alternative {
        public int Index;
        public BeatSequenceType Type;

        public Alternative(int index, BeatSequenceType type) {
            Index = index;
            Type = type;
        }
    }
}
