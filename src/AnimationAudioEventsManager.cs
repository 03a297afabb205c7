/*
 * Plays and stops sound clips named by animation events, on audio sources attached to this object.
 * A play event reuses an idle source on this object or adds a new one, and loads the clip by name
 * from the Resources folder. A stop event stops and removes every source whose clip name matches.
 * Listeners are registered in Awake and removed in OnDestroy.
 */
using UnityEngine;

public class AnimationAudioEventsManager : MonoBehaviour
{
    public string BaseResourcesPath;

    private void Awake()
    {
        Events.AddListener<AnimationPlayAudioEvent>(playAudio);
        Events.AddListener<AnimationStopAudioEvent>(stopAudio);
    }

    private void OnDestroy()
    {
        Events.RemoveListener<AnimationPlayAudioEvent>(playAudio);
        Events.RemoveListener<AnimationStopAudioEvent>(stopAudio);
    }

    private void playAudio(AnimationPlayAudioEvent ev)
    {
        // A source counts as free if it has no clip or is not playing, so finished one-shot clips
        // are reused before any new component is added.
        var audioSources = gameObject.GetComponents<AudioSource>(); // getting all of the tiles sound sources
        AudioSource src = null;
        if (audioSources.Length > 0)
        {
            foreach (var s in audioSources)
            {
                if (s.clip == null || !s.isPlaying)
                {
                    src = s;
                    break;
                }
            }
        }

        if (src == null)
            src = gameObject.AddComponent<AudioSource>(); // if there are no free ones in the list, we create a new one

        src.loop = ev.Loop;
        // For example, with BaseResourcesPath "Sfx" and a name "Step", the clip is loaded from
        // "Sfx/Step".
        src.clip = Resources.Load<AudioClip>(BaseResourcesPath + "/" + ev.Name);
        src.Play();
    }

    private void stopAudio(AnimationStopAudioEvent ev)
    {
        var audioSources = GetComponents<AudioSource>();
        foreach (var src in audioSources)
        {
            // The clip's own name is compared, so only an event name equal to that name stops it;
            // the source component is then destroyed.
            if (src.clip != null && src.clip.name == ev.Name)
            {
                src.Stop();
                Destroy(src);
            }
        }
    }
}
