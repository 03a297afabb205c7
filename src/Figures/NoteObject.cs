using UnityEngine;

/// <summary>
/// A drawn note: its head and, for notes shorter than a whole, its stem (Tail) and flag (TailTop).
/// </summary>
public class NoteObject : LastingEventObject
{
	public SpriteRenderer Body;
	public SpriteRenderer Tail;
	public SpriteRenderer TailTop;

	/// <summary>
	/// The beam or tuplet bracket of this note's group, held by the group's last note.
	/// </summary>
	public Transform UnionParent { get; set; }

	public void Skin(INoteSkinner skinner)
	{
		skinner.LoadRhythmNote(Body, Tail, TailTop, Event.Length.Type);
	}
}
