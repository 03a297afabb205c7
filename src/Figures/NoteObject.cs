using UnityEngine;

/// <summary>
/// A drawn note: its head and, for notes shorter than a half, its tail.
/// </summary>
public class NoteObject : LastingEventObject
{
	public SpriteRenderer Tail;
}
