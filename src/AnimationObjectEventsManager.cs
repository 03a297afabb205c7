/*
 * Turns animation set-active events into GameObject.SetActive calls, listening from Awake until
 * OnDestroy.
 */
using UnityEngine;

public class AnimationObjectEventsManager : MonoBehaviour
{
    private void Awake()
    {
        Events.AddListener<AnimationSetActiveEvent>(objectSetActive);
    }

    
    private void OnDestroy()
    {
        Events.RemoveListener<AnimationSetActiveEvent>(objectSetActive);
    }


    private void objectSetActive(AnimationSetActiveEvent ev)
    {
        // Any object named in the event is toggled, not only children of this one.
        ev.Object.SetActive(ev.Enable);
    }
}
