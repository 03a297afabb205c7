/*
 * Walks the figures in order, collecting each run of beamable notes that share a beat in the
 * shared group list; a rest, a longer note or a new beat flushes the group. A flushed group of two
 * or more gets a Union object under its last note, holding a beam stretched between the first and
 * last flag tops, its end pieces and, if any note is a tuplet, the tuplet count. Their flags are
 * hidden, and group is cleared after every flush.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Joins the notes shorter than a quarter that follow one another within a beat under one beam
/// (which replaces their flags), and marks tuplets with their number. The beam hangs from the
/// group's last note, which holds it as its UnionParent.
/// </summary>
public class UnionBuilder : MonoBehaviour
{
	private const float TupletNumberHeight = 0.5f;

	private readonly List<NoteObject> group = new List<NoteObject>();

	public void CreateUnions(List<LastingEventObject> figures, FigurizerOptions options)
	{
		group.Clear();
		foreach (var figure in figures)
		{
			var note = figure as NoteObject;
			bool beamable = note != null && note.Event.Length.Type.ClosestNonTupletType() < BeatLengthType.Quarter;
			// Short-circuiting keeps Beat from being called on a null note when the figure is a
			// rest.
			if (!beamable || group.Count > 0 && Beat(note) != Beat(group[0]))
			{
				CreateUnion(options);
			}
			if (beamable)
			{
				group.Add(note);
			}
		}
		// Flushes the run still open when the figures end.
		CreateUnion(options);
	}

	public void Destroy(Transform union)
	{
		Object.Destroy(union.gameObject);
	}

	private static float Beat(NoteObject note)
	{
		// The small margin absorbs float error, so a time of 0.9996 gives beat 1 rather than 0.
		return Mathf.Floor(note.Event.Time + 0.001f);
	}

	private void CreateUnion(FigurizerOptions options)
	{
		if (group.Count >= 2)
		{
			var last = group.Last();
			var union = new GameObject("Union").transform;
			union.SetParent(last.transform, false);
			Vector3 start = group[0].TailTop.transform.position;
			Vector3 end = last.TailTop.transform.position;

			var beam = CreateSprite("Beam", union, (start + end) / 2);
			// Dividing by the last note's world scale undoes the scale the beam inherits as its
			// child.
			beam.transform.localScale = new Vector3(Mathf.Abs(end.x - start.x) / last.transform.lossyScale.x, 1f, 1f);
			options.unionSkinner.LoadUnion(beam, CreateSprite("Left", union, start), CreateSprite("Right", union, end));

			// The number drawn is how many tuplet notes the group has, so three triplet eighths
			// show 3.
			int tuplets = group.FindAll(n => n.Event.Length.Type.IsTuplet()).Count;
			if (tuplets > 0)
			{
				var number = CreateSprite("Tuplet Number", union, (start + end) / 2 + Vector3.up * TupletNumberHeight * last.transform.lossyScale.y);
				options.unionSkinner.LoadTupletNumber(number, tuplets);
			}

			foreach (var note in group)
			{
				note.TailTop.enabled = false;
			}
			last.UnionParent = union;
		}
		group.Clear();
	}

	private static SpriteRenderer CreateSprite(string name, Transform parent, Vector3 position)
	{
		var sprite = new GameObject(name).AddComponent<SpriteRenderer>();
		sprite.transform.SetParent(parent, false);
		// The world position is set after parenting, so it holds whatever the parent's transform
		// is.
		sprite.transform.position = position;
		return sprite;
	}
}
