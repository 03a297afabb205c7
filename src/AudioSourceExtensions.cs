/*
 * Fades an AudioSource's volume with DOTween at a constant rate, stops any running fade, or fades
 * the source out and then removes it.
 */
using DG.Tweening;
using UnityEngine;

public static class AudioSourceExtensions {

	public static void FadeTo(this AudioSource audioSource, float volume, float duration = 0.5f) {
		audioSource.DOFade(volume, duration).SetEase(Ease.Linear);
	}

	public static void StopFade(this AudioSource audioSource) {
		audioSource.DOKill();
	}

	public static void FadeOutAndDestroy(this AudioSource audioSource, float duration = 0.5f) {
		// Running tweens on the source are killed first, so the fade to zero does not compete with
		// an earlier fade.
		audioSource.StopFade();
		audioSource.FadeTo(0.0f, duration);
		// This removes only the AudioSource component, not its GameObject, half a second after the
		// fade should end.
		UnityEngine.Object.Destroy(audioSource, duration + 0.5f);
	}
}
