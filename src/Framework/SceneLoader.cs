using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads scenes behind a fade: the old scene fades out, the new one is loaded, then it fades in.
/// It lives on the "Prefabs/Scene Loader" object, which stays across scenes.
/// </summary>
public class SceneLoader : MonoBehaviour
{
	[SerializeField] private CanvasGroup fader;

	public static event Action OnBeforeSceneUnload;

	private static SceneLoader instance;

	private Coroutine transition;

	private void Awake()
	{
		instance = this;
		Setup();
	}

	private void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public static void LoadScene(SceneId sceneId, bool loadAsync = true, float transitionDuration = 0.3f, float newSceneFadeInDuration = 0.3f)
	{
		LoadScene(sceneId.ToSceneName(), loadAsync, transitionDuration, newSceneFadeInDuration);
	}

	/// <summary>
	/// A load that starts while another is running cuts the running one short.
	/// </summary>
	public static void LoadScene(string sceneName, bool loadAsync = true, float transitionDuration = 0.3f, float newSceneFadeInDuration = 0.3f)
	{
		if (instance.transition != null)
		{
			instance.StopCoroutine(instance.transition);
			instance.KillTransition();
		}
		instance.transition = instance.StartCoroutine(instance.Transition(sceneName, loadAsync, transitionDuration, newSceneFadeInDuration));
	}

	private IEnumerator Transition(string sceneName, bool loadAsync, float oldSceneFadeOutDuration, float newSceneFadeInDuration)
	{
		yield return OldSceneFadeOut(oldSceneFadeOutDuration);

		OnBeforeSceneUnload?.Invoke();
		if (loadAsync)
		{
			yield return SceneManager.LoadSceneAsync(sceneName);
		}
		else
		{
			SceneManager.LoadScene(sceneName);
			yield return null;
		}

		yield return NewSceneFadeIn(newSceneFadeInDuration);
		transition = null;
	}

	protected virtual void Setup()
	{
		fader.alpha = 0f;
		fader.blocksRaycasts = false;
	}

	protected virtual IEnumerator OldSceneFadeOut(float oldSceneFadeOutDuration)
	{
		// The fader takes the clicks while it covers the screen.
		fader.blocksRaycasts = true;
		yield return fader.DOFade(1f, oldSceneFadeOutDuration).WaitForCompletion();
	}

	protected virtual IEnumerator NewSceneFadeIn(float newSceneFadeInDuration)
	{
		yield return fader.DOFade(0f, newSceneFadeInDuration).WaitForCompletion();
		fader.blocksRaycasts = false;
	}

	protected virtual void KillTransition()
	{
		fader.DOKill();
	}
}
