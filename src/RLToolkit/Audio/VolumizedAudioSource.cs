/*
 * Generic base for components that keep an AudioSource's volume equal to the Volume of each event
 * of type T. Awake finds the source, subscribes, and then asks the subclass for the starting
 * volume; OnDestroy unsubscribes.
 */
using UnityEngine;

namespace RLToolkit.Audio
{
	/// <summary>
	/// Requiring an AudioSource guarantees that GetComponent in Awake finds one.
	/// </summary>
	[RequireComponent(typeof(AudioSource))]
	public abstract class VolumizedAudioSource<T> : MonoBehaviour where T : VolumeChangeEvent
	{
		protected AudioSource audioSource;

		protected abstract void setInitialVolume();
		
		private void Awake()
		{
			audioSource = GetComponent<AudioSource>();
			Events.AddListener<T>(onVolumeChanged);

			setInitialVolume();
		}

		private void OnDestroy()
		{
			Events.RemoveListener<T>(onVolumeChanged);
		}

		protected void onVolumeChanged(T ev)
		{
			audioSource.volume = ev.Volume;
		}
	}
}
