using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Sends pointer events to an object at once, as if the pointer had entered it, pressed or
/// released on it.
/// </summary>
public static class MouseSimulator
{
    public static void SimulatePointerEnter(GameObject target)
    {
        ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
    }

    public static void SimulatePointerDown(GameObject target)
    {
        ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
    }

    public static void SimulatePointerUp(GameObject target)
    {
        ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
    }
}
