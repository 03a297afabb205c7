/*
 * Plays a fixed clip through the object's required AudioSource when onShamanSound is called; Awake
 * assigns the clip once.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class ShamanSounds : MonoBehaviour
{
    public AudioClip ShamanSound;

    private AudioSource audioSource;
    private void Awake()
    {
        audioSource = gameObject.GetComponent<AudioSource>();
        audioSource.clip = ShamanSound;
    }

    public void onShamanSound()
    {
        audioSource.Play();
    }
}
