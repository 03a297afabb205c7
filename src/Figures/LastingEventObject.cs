using UnityEngine;

/// <summary>
/// A drawn figure (a note or a rest) of a measure.
/// </summary>
public class LastingEventObject : MonoBehaviour
{
}
