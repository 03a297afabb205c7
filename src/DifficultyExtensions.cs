/*
 * Per-difficulty tuning values: a tempo shift, a default tempo and score multipliers. Any value
 * other than Easy, Normal or Hard falls to the default branch.
 */
using UnityEngine;

public static class DifficultyExtensions {
	/// <summary>
	/// Easy is 20 BPM slower and Hard is 20 faster, so 80 on Hard gives 100. Normal and unknown
	/// values are unchanged.
	/// </summary>
	public static float AdjustBpm(this Difficulty difficulty, float bpm) {
		switch (difficulty) {
		default:
			return bpm;
		case Difficulty.Easy:
			return bpm - 20;
		case Difficulty.Hard:
			return bpm + 20;
		}
	}

	/// <summary>
	/// Unknown difficulties give 0.
	/// </summary>
	public static int DefaultBpm(this Difficulty difficulty) {
		switch (difficulty) {
		default:
			return 0;
		case Difficulty.Easy:
			return 60;
		case Difficulty.Normal:
			return 80;
		case Difficulty.Hard:
			return 100;
		}
	}

	/// <summary>
	/// Rounds 100 times the multiplier: Easy gives 80, Normal 100, Hard 120, and anything else 0.
	/// </summary>
	public static float MaxScore(this Difficulty difficulty) {
		return Mathf.Round(100 * difficulty.MaxScoreMultiplier());
	}

	public static float MaxScoreMultiplier(this Difficulty difficulty) {
		switch (difficulty) {
		default:
			return 0.0f;
		case Difficulty.Easy:
			return 0.8f;
		case Difficulty.Normal:
			return 1;
		case Difficulty.Hard:
			return 1.2f;
		}
	}

	public static float InfiniteScoreMultiplier(this Difficulty difficulty) {
		switch (difficulty) {
		default:
			return 0.0f;
		case Difficulty.Easy:
			return 0.5f;
		case Difficulty.Normal:
			return 1;
		case Difficulty.Hard:
			return 2;
		}
	}

}
