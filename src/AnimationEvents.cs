/*
 * Plain event payloads raised by animation events and handled by the audio and object managers,
 * plus tutorial signals that carry the object that raised them.
 */
using UnityEngine;

public class AnimationPlayAudioEvent
{
    public string Name;
    public bool Loop;
}

public class AnimationStopAudioEvent
{
    public string Name;
}

public class AnimationSetActiveEvent
{
    public GameObject Object;
    public bool Enable;
}

#region Tutorial stuff

/// <summary>
/// EventSource lets listeners tell which animated object moved on or finished.
/// </summary>
public class AnimationNextSectionEvent
{
    public GameObject EventSource;
}

public class AnimationEndEvent
{
    public GameObject EventSource;
}

// Events for Tutorial section:
public class SimulatedPointerDownEvent
{
}

public class SimulatedPointerUpEvent
{
}

#endregion Tutorial stuff
