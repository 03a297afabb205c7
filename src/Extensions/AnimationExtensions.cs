using UnityEngine;

/// <summary>
/// Sets where and which way a legacy Animation's clips play on the next Play().
/// </summary>
public static class AnimationExtensions
{
	/// <summary>
	/// Holds the clips at their first frame: Play() then shows the starting pose.
	/// </summary>
	public static void SetAtBeginning(this Animation animation)
	{
		foreach (AnimationState state in animation)
		{
			state.normalizedTime = 0;
			state.speed = 0;
		}
	}

	/// <summary>
	/// Plays forwards, from where a running clip is, or from the start.
	/// </summary>
	public static void SetForwards(this Animation animation)
	{
		foreach (AnimationState state in animation)
		{
			if (!animation.IsPlaying(state.name))
			{
				state.normalizedTime = 0;
			}
			state.speed = 1;
		}
	}

	/// <summary>
	/// Plays in reverse, from where a running clip is, or from the end.
	/// </summary>
	public static void SetBackwards(this Animation animation)
	{
		foreach (AnimationState state in animation)
		{
			if (!animation.IsPlaying(state.name))
			{
				state.normalizedTime = 1;
			}
			state.speed = -1;
		}
	}

	/// <summary>
	/// The state of the default clip.
	/// </summary>
	public static AnimationState GetAnimationState(this Animation animation)
	{
		return animation[animation.clip.name];
	}
}
