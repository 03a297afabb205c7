/*
 * Component whose Figures list holds the figure objects built for one measure.
 */
using System.Collections.Generic;
using UnityEngine;

public class NoteContainer : MonoBehaviour
{
    public readonly List<LastingEventObject> Figures = new List<LastingEventObject>();
}
