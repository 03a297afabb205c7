/*
 * Maps a score to a medal tier by dividing it by the level's maximum and comparing that ratio with
 * one of two threshold ladders. The stricter ladder is for normal exercises and the looser one is
 * for exercises whose info reports them as infinite. The public GetMedalType picks the ladder and
 * the private overloads do the comparison. MedalTypeExtensions turns a tier back into a display
 * color or into the lowest ratio of that tier.
 */
using UnityEngine;

/// <summary>
/// Handles function calculations and data for score medals
/// </summary>
public static class ScoreMedal
{
    /// <summary>
    /// Each constant is the inclusive lower bound of its tier as a ratio of score to maximum;
    /// Platinum needs the full maximum or more.
    /// </summary>
    public const float MinForWood = 0f;
    public const float MinForBronze = 0.5f;
    public const float MinForSilver = 0.7f;
    public const float MinForGold = 0.85f;
    public const float MinForPlatinum = 1f;

    /// <summary>
    /// This ladder is looser in its middle tiers: a ratio of 0.35 is Silver here but Wood on the
    /// normal ladder.
    /// </summary>
    public const float MinForWood_Infinite = 0f;
    public const float MinForBronze_Infinite = 0.1f;
    public const float MinForSilver_Infinite = 0.3f;
    public const float MinForGold_Infinite = 0.6f;
    public const float MinForPlatinum_Infinite = 1f;

    /// <summary>
    /// Given a player score, the maximum available score on that level and the type, give the corresponding
    /// medal earned
    /// </summary>
    /// <param name="score">The player score</param>
    /// <param name="maxScore">The maximum score achievable in that level</param>
    /// <returns>Medal Type</returns>
    public static MedalType GetMedalType(ExerciseInfo exerciseInfo, float score, float maxScore)
    {
        if(exerciseInfo.IsInfinite())
        {
            return GetMedalTypeInfinite(score, maxScore);
        }
        return GetMedalType(score, maxScore);
    }

    private static MedalType GetMedalType(float score, float maxScore)
    {
        // When maxScore is 0 the ratio is infinite or NaN; for a non-negative score every < test
        // then fails, so the result is Platinum.
        var scoreRatio = score / maxScore;
        // Tests run from the lowest bound up, so the first bound the ratio falls below picks the
        // tier: 0.8 passes 0.5 and 0.7 but is below 0.85, giving Silver.
        if (scoreRatio < MinForBronze) return MedalType.Wood;
        else if (scoreRatio < MinForSilver) return MedalType.Bronze;
        else if (scoreRatio < MinForGold) return MedalType.Silver;
        else if (scoreRatio < MinForPlatinum) return MedalType.Gold;
        else return MedalType.Platinum;
    }

    private static MedalType GetMedalTypeInfinite(float score, float maxScore)
    {
        var scoreRatio = score / maxScore;
        if (scoreRatio < MinForBronze_Infinite) return MedalType.Wood;
        else if (scoreRatio < MinForSilver_Infinite) return MedalType.Bronze;
        else if (scoreRatio < MinForGold_Infinite) return MedalType.Silver;
        else if (scoreRatio < MinForPlatinum_Infinite) return MedalType.Gold;
        else return MedalType.Platinum;
    }
}

/// <summary>
/// Extension class and function to get the corresponding score medal color and min acceptable score ratio
/// </summary>
public static class MedalTypeExtensions
{
    public static Color GetColor(this MedalType type)
    {
        switch (type)
        {
            case MedalType.Wood:
                return new Color32 ( 118 , 84 , 46 , 255);

            case MedalType.Bronze:
                return new Color32 ( 153 , 81 , 56 , 255 );

            case MedalType.Silver:
                return new Color32 ( 160 , 160 , 160 , 255 );

            case MedalType.Gold:
                return new Color32 ( 243 , 218 , 71 , 255 );

            case MedalType.Platinum:
                return new Color32 ( 232 , 232 , 232 , 255 );

            default:
                // Values outside the five tiers fall back to black.
                return Color.black;
        }
    }

    /// <summary>
    /// Returns bounds from the normal ladder only; GetMinRatioInfinite returns the infinite
    /// ladder's bounds.
    /// </summary>
    public static float GetMinRatio(this MedalType type)
    {
        switch (type)
        {
            case MedalType.Wood:
                return ScoreMedal.MinForWood;

            case MedalType.Bronze:
                return ScoreMedal.MinForBronze;

            case MedalType.Silver:
                return ScoreMedal.MinForSilver;

            case MedalType.Gold:
                return ScoreMedal.MinForGold;

            case MedalType.Platinum:
                return ScoreMedal.MinForPlatinum;

            default:
                // An unknown tier maps to the lowest bound, 0.
                return ScoreMedal.MinForWood;
        }
    }

    public static float GetMinRatioInfinite(this MedalType type)
    {
        switch (type)
        {
            case MedalType.Wood:
                return ScoreMedal.MinForWood_Infinite;

            case MedalType.Bronze:
                return ScoreMedal.MinForBronze_Infinite;

            case MedalType.Silver:
                return ScoreMedal.MinForSilver_Infinite;

            case MedalType.Gold:
                return ScoreMedal.MinForGold_Infinite;

            case MedalType.Platinum:
                return ScoreMedal.MinForPlatinum_Infinite;

            default:
                return ScoreMedal.MinForWood_Infinite;
        }
    }
}
