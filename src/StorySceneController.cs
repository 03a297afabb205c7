/*
 * Plays the story scene's sections as a swap-fade sequence that can be forcefully exited, updating
 * it each frame, and loads level selection with the same arguments whether or not the end was
 * forced.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StorySceneController : MonoBehaviour
{
	[SerializeField] private Transform sectionsParent;
	private VisualSequenceManager sequenceManager;

	private void Start()
	{
		VisualSequenceManager.VisualSequence vs = new SwapFadeAnimatedVisualSequence(sectionsParent, OnEnd, true);
		sequenceManager = new VisualSequenceManager(vs);
	}

	private void Update()
	{
		sequenceManager.Update(true);
	}

	private void OnEnd(bool wasForced)
	{
		if (wasForced)
		{
			SceneLoader.LoadScene(SceneId.LevelSelection, false, 0.15f, 0.4f);
		}
		else
		{
			SceneLoader.LoadScene(SceneId.LevelSelection, false, 0.15f, 0.4f);
		}
	}
}
