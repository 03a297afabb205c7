/*
 * Holds the scene references for one animated cart: its animator, vehicle, wheels, and the parent
 * and list of the note figures it carries.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffaloCart : MonoBehaviour
{
    public Animator Animator;
    public Transform Vehicle;
    public Transform[] Wheels;
    
    [Space]
    public Transform FiguresParent;

    public readonly List<LastingEventObject> Figures = new List<LastingEventObject>();
}
