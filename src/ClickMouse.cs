/*
 * Forwards any pointer click on this object as a HintsClickEvent carrying its GameObject.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickMouse : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData ev)
    {
        Events.Raise(new HintsClickEvent { obj = gameObject });
    }
}
