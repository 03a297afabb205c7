/*
 * Plays a totem's clip from Resources, fading the theme music out before it and back in near its
 * end. Play restarts the coroutine by name so that only one runs at a time. Stop cancels it and
 * fades the current source to silence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TotemAudioPlayer : MonoBehaviour {

	private AudioSource audioSource;

	public void Play(int totemID)
	{
		StopCoroutine("playTotemSound");
		StartCoroutine("playTotemSound", totemID);
	}

	public void Stop()
	{
		StopCoroutine("playTotemSound");

		if(audioSource != null)
			audioSource.FadeTo(0, 0.5f);
	}
	
	IEnumerator playTotemSound(int totemID)
	{
		var sound = Resources.Load<AudioClip>("Totems/Sounds/Totem " + totemID);
		
		if(audioSource == null)
		{
			audioSource = gameObject.AddComponent<AudioSource>();
		}
		else if(audioSource.isPlaying)
		{
			// A source that is still playing fades out on its own while a new one takes over.
			audioSource.FadeOutAndDestroy(0.5f);
			audioSource = gameObject.AddComponent<AudioSource>();
		}
		
		ThemeAudioSource.Instance.FadeOut(0.15f);
		yield return new WaitForSeconds(0.25f); //The clips themselves are slightly louder at the start, so for now this seems to work well enough
		audioSource.volume = 0.6f;
		audioSource.clip = sound;
		audioSource.Play();
		
		// 0.25 s was already waited before Play, so the theme fades back in 0.25 s before the clip
		// ends.
		yield return new WaitForSeconds(sound.length-0.25f);
		ThemeAudioSource.Instance.FadeIn();
	}
}
