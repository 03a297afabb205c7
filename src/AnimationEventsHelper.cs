using RLToolkit.Audio;
using UnityEngine;

/// <summary>
/// Functions to be called via animation events when using Unity's animation system
/// the animation events are for example: 
/// "SimulatePointerDown" - If you want your character to simulate a tap (with the mouse or touch) you should call this function
/// "SimulatePointerUp" - Make your character stop tapping
/// "PlayAudio" - The name of the clip that you wish to play
/// "PlayLoopedAudio" - The name of the clip that you wish to play but looped
/// "StopAudio" - Use this if you wish to stop the clip that is being played (this happens automatically when an non looped clip finishes by the way)
/// "Enable" - This allows you to activate an object
/// "Disable" - Use this to deactivate and object
/// </summary>
public class AnimationEventsHelper : MonoBehaviour
{
    /// <summary>
    /// Each public method here is a target for animation events; renaming one breaks animation
    /// clips that call it by name.
    /// </summary>
    public void SimulatePointerDown()
    {
        Events.Raise(new SimulatedPointerDownEvent());
    }

    public void SimulatePointerUp()
    {
        Events.Raise(new SimulatedPointerUpEvent());
    }

    /// <summary>
    /// Non-looped clips free their audio source on their own once finished, so StopAudio is needed
    /// mainly for looped clips.
    /// </summary>
    public void PlayAudio(string id)
    {
        Events.Raise(new AnimationPlayAudioEvent {Name = id, Loop = false});
    }
    
    public void PlayLoopedAudio(string id)
    {
        Events.Raise(new AnimationPlayAudioEvent {Name = id, Loop = true});
    }

    public void StopAudio(string id)
    {
        Events.Raise(new AnimationStopAudioEvent {Name = id});
    }

    /// <summary>
    /// Enable and Disable only raise the event; an AnimationObjectEventsManager must be listening
    /// for the object to change.
    /// </summary>
    public void Enable(GameObject go)
    {
        Events.Raise(new AnimationSetActiveEvent {Object = go, Enable = true});
    }

    public void Disable(GameObject go)
    {
        Events.Raise(new AnimationSetActiveEvent {Object = go, Enable = false});
    }


    /// <summary>
    /// The raising object is passed along so listeners can ignore animations they do not own.
    /// </summary>
    public void NextSection()
    {
        Events.Raise(new AnimationNextSectionEvent { EventSource = this.gameObject });
    }

    public void End()
    {
        Events.Raise(new AnimationEndEvent { EventSource = this.gameObject });
    }
}
