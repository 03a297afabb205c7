/*
 * Shows sections one at a time: on entry a section is enabled, its animation restarted and its
 * CanvasGroup faded in over half a second; on exit it is switched off. The constructor hides every
 * child and disables automatic enabling, so visibility is handled only here.
 */
using DG.Tweening;
using UnityEngine;

public class SwapFadeAnimatedVisualSequence : AnimatedVisualSequence
{
	public const float FadeDuration = .5f;

	public SwapFadeAnimatedVisualSequence(Transform sectionsParent, System.Action<bool> onEnd, bool canExit) : base(sectionsParent, onEnd, canExit)
	{
		AutoManageEnabledSections = false;

		var count = GetSectionCount();
		for (var i = 0; i < count; i++)
		{
			SetEnabledSection(i, false);
		}
	}

	public override float GetSectionEnterDuration(int sectionIndex)
	{
		return FadeDuration;
	}

	public override float GetSectionExitDuration(int sectionIndex)
	{
		return 0;
	}

	public override void EnterSection(int sectionIndex, float duration, bool isForward, bool doSkip)
	{
		var sectionObject = sectionsParent.GetChild(sectionIndex);
		var canvasGroup = sectionObject.GetComponent<CanvasGroup>();
		// Finishes any running fade so the new one starts from a settled alpha.
		canvasGroup.DOComplete();

		SetEnabledSection(sectionIndex, true);
		RestartAnimation(sectionObject);

		canvasGroup.alpha = 0;
		canvasGroup.DOFade(1, duration);

		if (!isForward)
		{
			canvasGroup.DOComplete();
		}
	}

	public override void ExitSection(int sectionIndex, float duration, bool isForward, bool doSkip)
	{
		var canvasGroup = sectionsParent.GetChild(sectionIndex).GetComponent<CanvasGroup>();
		canvasGroup.DOComplete();

		// The tween keeps alpha unchanged and only acts as a delay: the section is disabled half a
		// second later, or at once when going backward, as DOComplete ends the tween immediately.
		canvasGroup.DOFade(canvasGroup.alpha, FadeDuration).OnComplete(() =>
		{
			SetEnabledSection(sectionIndex, false);
		});

		if (!isForward)
		{
			canvasGroup.DOComplete();
		}
	}

	public override void ResetAnimatingSection(int sectionIndex)
	{

	}
}
