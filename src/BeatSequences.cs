/*
 * Holds, for each of levels 1 to 8, the beat sequence types that level unlocks. It answers three
 * questions: which types one level adds, the full list of types across all levels, and whether the
 * active profile has unlocked a given type yet.
 */
using UnityEngine;
using System.Collections.Generic;

public class BeatSequences : MonoBehaviour
{
    private const int MaxLevel = 8;
    private const int MinLevel = 1;
    
    /// <summary>
    /// Index 0 holds level 1, so level n is at index n - 1.
    /// </summary>
    private static readonly List<List<BeatSequenceType>> beatSequenceTypesPerLevel = new List<List<BeatSequenceType>>
    {
        new List<BeatSequenceType>
        {
            BeatSequenceType.Quarter1,
            BeatSequenceType.Half1
        },
        new List<BeatSequenceType>
        {
            BeatSequenceType.Eighth2,
            BeatSequenceType.Eighth1,
        },
        new List<BeatSequenceType>
        {
            BeatSequenceType.Sixteenth4,
            BeatSequenceType.Sixteenth1
        },
        new List<BeatSequenceType>
        {
            BeatSequenceType.Eighth1Sixteenth2,
            BeatSequenceType.Sixteenth2Eighth1
        },
        new List<BeatSequenceType>
        {
            BeatSequenceType.TripletEighth3,
        },
        new List<BeatSequenceType>
        {
            BeatSequenceType.Whole1,
        },
        new List<BeatSequenceType>
        {
            BeatSequenceType.Eighth1Quarter1Eighth1,
        },
        new List<BeatSequenceType>
        {
            BeatSequenceType.EighthRest1Eighth1,
        }
    };

    public static List<BeatSequenceType> GetSequenceUnlockedInLevel(int level)
    {
        // Levels outside 1 to 8 throw rather than index out of range.
        if (level < MinLevel || level > MaxLevel)
            throw new System.Exception(string.Format("Unknown level {0}.", level));

        return beatSequenceTypesPerLevel[level - 1];
    }

    public static List<BeatSequenceType> GetSequenceTypes()
    {
        // A new list is built on each call, holding all eight levels' types in level order.
        return GetNotesUpToLevel();
    }

    #region Beat Analysis
    public static bool IsNoteUnlocked(BeatSequenceType sequenceType)
    {
        // Levels are scanned from 1 up to the profile's level. At the profile's own level,
        // SubLevel 0 returns false before that level's types are checked. For example, at level 3,
        // sublevel 0, Eighth1 is found at level 2 and counts as unlocked, while Sixteenth1 from
        // level 3 does not.
        for (var searchLvl = MinLevel; searchLvl <= UserProfile.Active.Level; searchLvl++)
        {
            // There is no "SubLevel 0", so this section (level) is not complete.
            if (searchLvl == UserProfile.Active.Level && UserProfile.Active.SubLevel == 0)
                return false;

            var beatTypesInLevel = beatSequenceTypesPerLevel[searchLvl - 1];
            if (beatTypesInLevel.Contains(sequenceType))
                return true;
        }

        return false;
    }
    #endregion Beat Analysis

    #region Player Methods

    /// <summary>
    /// For example, level 2 yields Quarter1, Half1, Eighth2, Eighth1.
    /// </summary>
    private static List<BeatSequenceType> GetNotesUpToLevel(int level = MaxLevel)
    {
        var sequenceTypesUpToLevel = new List<BeatSequenceType>();
        for (var i = 0; i < level; i++)
        {
            sequenceTypesUpToLevel.AddRange(beatSequenceTypesPerLevel[i]);
        }

        return sequenceTypesUpToLevel;
    }

    #endregion
}
