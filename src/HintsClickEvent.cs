/*
 * Event payload naming the GameObject that was clicked, raised by ClickMouse.
 */
using UnityEngine;

public class HintsClickEvent 
{
    public GameObject obj;
}
