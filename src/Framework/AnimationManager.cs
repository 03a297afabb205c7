using UnityEngine;

/// <summary>
/// Plays its animators' animation in random turns: one animator at a time plays it, and when it
/// ends (its clip's event reaches RandomAnimatorEventHelper.EndEvent, which reports here) that
/// animator goes back to idle and a random one plays next.
/// </summary>
public class AnimationManager : MonoBehaviour
{
	[SerializeField] private Animator[] animators;
	[SerializeField] private string animationState = "animation";
	[SerializeField] private string idleState = "idle";

	private void Start()
	{
		PlayRandom();
	}

	public void AnimationEnd(Animator animator)
	{
		animator.Play(idleState);
		PlayRandom();
	}

	private void PlayRandom()
	{
		animators[Random.Range(0, animators.Length)].Play(animationState);
	}
}
