using UnityEngine;

/// <summary>
/// A drawn figure (a note or a rest) of a measure, with the event it shows.
/// </summary>
public class LastingEventObject : MonoBehaviour
{
	public LastingEvent Event { get; set; }
}
