/*
 * Keeps an audio source's volume in step with the active profile's ambience volume.
 */
using RLToolkit.Audio;

public class AmbienceAudioSource : VolumizedAudioSource<AmbienceVolumeChangeEvent>
{
    protected override void setInitialVolume()
    {
        audioSource.volume = UserProfile.Active.AmbienceVolume;
    }
}
