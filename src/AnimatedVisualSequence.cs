/*
 * Base for visual sequences whose sections are the children of one parent transform, each shown or
 * hidden by activating that child. Sections report infinite duration, so they never advance on a
 * timer, and End passes wasForced to the supplied callback.
 */
using DG.Tweening;
using UnityEngine;

public abstract class AnimatedVisualSequence : VisualSequenceManager.VisualSequence
{
	protected Transform sectionsParent;
	protected System.Action<bool> onEnd;

	protected AnimatedVisualSequence(Transform sectionsParent, System.Action<bool> onEnd, bool canExit)
	{
		CanGoBackward = true;
		CanForcefullyEnd = canExit;
		this.sectionsParent = sectionsParent;
		this.onEnd = onEnd;
	}

	/// <summary>
	/// Rewinds each state of the child's Animation to its start and replays it; children without an
	/// Animation are skipped.
	/// </summary>
	protected static void RestartAnimation(Transform sectionTransform)
	{
		var anim = sectionTransform.GetComponent<Animation>();
		if (anim == null)
		{
			return;
		}

		foreach (AnimationState state in anim)
		{
			state.normalizedTime = 0;
		}
		anim.Play();
	}

	public override int GetSectionCount()
	{
		return sectionsParent.childCount;
	}

	public override float GetSectionDuration(int sectionIndex)
	{
		return float.PositiveInfinity;
	}

	public override void SetEnabledSection(int sectionIndex, bool enable)
	{
		sectionsParent.GetChild(sectionIndex).gameObject.SetActive(enable);
	}

	public override void End(bool wasForced)
	{
		onEnd(wasForced);
	}
}
