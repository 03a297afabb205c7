using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays a sound on an audio source of its own, which goes away when the sound ends. Sounds played
/// with an id can be stopped together.
/// </summary>
public static class SoundsPlayer
{
	static readonly List<KeyValuePair<string, AudioSource>> soundsWithId = new List<KeyValuePair<string, AudioSource>>();

	/// <summary>
	/// A persistent sound carries on across scene loads; a looping one plays until it is stopped.
	/// </summary>
	public static void PlaySound(AudioClip clip, float volume = 1f, float delay = 0f, float pitch = 1f, bool loop = false, bool persistent = false, string id = null)
	{
		var soundObject = new GameObject("Sound " + clip.name);
		if (persistent)
			Object.DontDestroyOnLoad(soundObject);

		var source = soundObject.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.loop = loop;
		source.PlayDelayed(delay);

		if (!loop)
			Object.Destroy(soundObject, delay + clip.length / Mathf.Abs(pitch));

		if (id != null)
		{
			soundsWithId.RemoveAll(sound => sound.Value == null);
			soundsWithId.Add(new KeyValuePair<string, AudioSource>(id, source));
		}
	}

	public static void StopSoundsWithId(string id)
	{
		foreach (var sound in soundsWithId)
		{
			if (sound.Key == id && sound.Value != null)
				Object.Destroy(sound.Value.gameObject);
		}
		soundsWithId.RemoveAll(sound => sound.Key == id || sound.Value == null);
	}
}
