/*
 * Plays the ending scene's sections as a swap-fade sequence that cannot be forcefully ended and
 * updates it every frame; when it ends, the theme fades out over the sections' fade time and level
 * selection loads.
 */
using DG.Tweening;
using UnityEngine;

public class EndingSceneController : MonoBehaviour
{
	[SerializeField] private Transform sectionsParent;
	[SerializeField] private AudioSource themeAudioSource;
	private VisualSequenceManager sequenceManager;

	private void Start()
	{
		VisualSequenceManager.VisualSequence vs = new SwapFadeAnimatedVisualSequence(sectionsParent, OnEnd, false);
		sequenceManager = new VisualSequenceManager(vs);
	}

	private void Update()
	{
		sequenceManager.Update(true);
	}

	private void OnEnd(bool wasForced)
	{
		themeAudioSource.FadeTo(0f, SwapFadeAnimatedVisualSequence.FadeDuration);
		SceneLoader.LoadScene(SceneId.LevelSelection, false, 0.15f, 0.4f);
	}
}
