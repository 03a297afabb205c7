/*
 * Turns a list of note and rest events into pooled figure objects laid out in a row. CreateFigures
 * takes one figure from FigurePools per event and computes x positions from the event lengths,
 * optionally rescaling them to a maximum width and centring them. It then places, scales,
 * activates and skins the figures, and finally asks UnionBuilder to build unions over them. Awake
 * must run first, because it sets the static Instance that every static helper uses and fills the
 * pools. Destroy reverses this by removing any union and returning the figure to its pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FigureCreator : MonoBehaviour {

	[HeaderAttribute("Figure Prefabs")]
	[SerializeField]
	private NoteObject noteObjectPrefab;
	[SerializeField]
	private AnimatedNoteObject animatedNoteObjectLongPrefab;
	[SerializeField]
	private AnimatedNoteObject animatedNoteObjectShortPrefab;
	[SerializeField]
	private RestObject restObjectPrefab;

	[HeaderAttribute("References")]
	[SerializeField]
	private UnionBuilder unionBuilder;
	[SerializeField]
	private FigurePools figurePools;

	public static FigureCreator Instance { get; private set; }
	/// <summary>
	/// Scratch list reused by CreateFigures for computed positions. It is cleared on each call, so
	/// layout allocates no new list.
	/// </summary>
	private readonly List<Vector3> positions = new List<Vector3>(20);

	private void Awake() {
		// Every static helper goes through Instance, so only the most recently awakened
		// FigureCreator is used.
		Instance = this;
		// Pre-instantiates copies for each prefab. PoolManager instantiates more when a pool runs
		// empty.
		figurePools.InitializePool(noteObjectPrefab, 31);
		figurePools.InitializePool(animatedNoteObjectLongPrefab, 5);
		figurePools.InitializePool(animatedNoteObjectShortPrefab, 30);
		figurePools.InitializePool(restObjectPrefab, 5);
	}

	public static void CleanupPools() {
		Instance.figurePools.Cleanup();
	}

	/// <summary>
	/// Calls fun only for animated notes, passing the figure both as a LastingEventObject and as an
	/// AnimatedNoteObject. Plain notes and rests are skipped.
	/// </summary>
	public static void ChangeFigureFeatures(IEnumerable<LastingEventObject> figures, Action<LastingEventObject, AnimatedNoteObject> fun) {
		foreach (var figure in figures) {
			if (figure is AnimatedNoteObject) {
				fun(figure, (AnimatedNoteObject)figure);
			}
		}
	}

	/// <summary>
	/// A note that belongs to a union destroys the whole union and clears its link, so a pooled
	/// note keeps no stale parent.
	/// </summary>
	public static void Destroy(LastingEventObject obj) {
		NoteObject noteObject = obj as NoteObject;
		if (noteObject != null && noteObject.UnionParent != null) {
			Instance.unionBuilder.Destroy(noteObject.UnionParent);
			noteObject.UnionParent = null;
		}
		(obj as AnimatedNoteObject)?.StopEffects();
		// PoolManager ignores objects it did not hand out, so these objects are not deactivated or
		// reparented.
		Instance.figurePools.AddToPool(obj);
	}

	public static void DestroyAll(IEnumerable<LastingEventObject> objects) {
		foreach (var obj in objects) {
			Destroy(obj);
		}
	}

	public static void RefreshAnimators(IEnumerable<LastingEventObject> objects) {
		foreach (var obj in objects) {
			var animatedNote = obj as AnimatedNoteObject;
			// Each animated note's idle animation is stopped before it is played again, and other
			// figures are skipped.
			animatedNote?.StopIdleAnimation();
			animatedNote?.PlayIdleAnimation();
		}
	}

	public static void Create(List<LastingEventObject> results, List<LastingEvent> lastingEvents, FigurizerOptions options) {
		Instance.CreateFigures(results, lastingEvents, options);
	}

	/// <summary>
	/// Clears the caller's list and grows its capacity to the event count. The i-th figure matches
	/// the i-th event, and PositionFigures relies on that order.
	/// </summary>
	public void CreateFigures(List<LastingEventObject> results, List<LastingEvent> lastingEvents, FigurizerOptions options) {
		if (results == null) {
			results = new List<LastingEventObject>(lastingEvents.Count);
		} else {
			if (results.Count > 0) {
				results.Clear();
			}
			if (results.Capacity < lastingEvents.Count) {
				results.Capacity = lastingEvents.Count;
			}
		}

		for (int i = 0; i < lastingEvents.Count; i++) {
			results.Add(Create(lastingEvents[i], options));
		}
		// Must be empty because GetPositions appends to it.
		positions.Clear();

		GetFigurePositions(positions, lastingEvents, options);
		PositionFigures(results, positions, options);

		SetupFigures(results, options);

		// Unions are built last, after the figures are placed, activated and skinned.
		unionBuilder.CreateUnions(results, options);
	}

	/// <summary>
	/// Any event that is not a NoteEvent is cast to RestEvent, so any other LastingEvent type
	/// throws InvalidCastException.
	/// </summary>
	public LastingEventObject Create(LastingEvent lastingEvent, FigurizerOptions options) {
		LastingEventObject figure;
		if (lastingEvent is NoteEvent) {
			figure = CreateNote((NoteEvent)lastingEvent, options);
		} else {
			figure = CreateRest((RestEvent)lastingEvent, options);
		}
		// A null options.parent leaves the figure at the scene root.
		figure.transform.parent = options.parent;
		return figure;
	}

	/// <summary>
	/// With animated notes on, a length value of 2.0 or more uses the long prefab and shorter
	/// values use the short prefab. Otherwise every note uses the plain prefab.
	/// </summary>
	private NoteObject ChooseNotePrefab(NoteEvent noteEvent, FigurizerOptions options) {
		if (options.useAnimatedNotes) {
			if (noteEvent.Length.Value >= 2.0f) {
				return animatedNoteObjectLongPrefab;
			} else {
				return animatedNoteObjectShortPrefab;
			}
		} else {
			return noteObjectPrefab;
		}
	}

	private NoteObject CreateNote(NoteEvent noteEvent, FigurizerOptions options) {
		NoteObject notePrefab = ChooseNotePrefab(noteEvent, options);
		NoteObject note = figurePools.GetFromPool(notePrefab);
		note.Event = noteEvent;
		// A pooled figure may still carry state from earlier use, so its local transforms and
		// sprite renderers are reset from the prefab hierarchy.
		note.transform.CopyRecursively(notePrefab.transform,
									   TransformUtils.CopyTransformLocal,
									   TransformUtils.CopySpriteRenderer);
		return note;
	}

	private RestObject CreateRest(RestEvent restEvent, FigurizerOptions options) {
		RestObject rest = figurePools.GetFromPool(restObjectPrefab);
		rest.Event = restEvent;
		rest.transform.CopyRecursively(restObjectPrefab.transform,
									   TransformUtils.CopyTransformLocal,
									   TransformUtils.CopySpriteRenderer);
		return rest;
	}

	/// <summary>
	/// Anything that is not a NoteObject is cast to RestObject.
	/// </summary>
	private void SetupFigures(List<LastingEventObject> figures, FigurizerOptions options) {
		foreach (var figure in figures) {
			if (figure is NoteObject) {
				SetupNote((NoteObject)figure, options);
			} else {
				SetupRest((RestObject)figure, options);
			}
		}
	}

	private void SetupNote(NoteObject noteObject, FigurizerOptions options) {
		// FigurePools deactivates figures when they enter a pool, so each one is reactivated here.
		noteObject.gameObject.SetActive(true);
		if (noteObject is AnimatedNoteObject) {
			SetupAnimatedNote((AnimatedNoteObject)noteObject, options);
		} else {
			noteObject.Skin(options.noteSkinner);
		}
	}

	private void SetupAnimatedNote(AnimatedNoteObject animatedNote, FigurizerOptions options) {
		animatedNote.Restart();
		animatedNote.PlayEyesAnimation();
		animatedNote.PlayIdleAnimation();

		// The body sprite is saved before Skin and restored afterwards, so the animated note keeps
		// its own body sprite while the skinner sets everything else.
		var bodySprite = animatedNote.Body.sprite;
		animatedNote.Skin(options.noteSkinner);
		animatedNote.Body.sprite = bodySprite;

		animatedNote.ToggleDust(options.useDustEffect);
		animatedNote.ToggleFire(options.useFireEffect);
		animatedNote.ToggleShadow(options.useShadow);
		animatedNote.ToggleRunning(options.useRunningAnimation);
		animatedNote.ToggleTrail(options.useTrail);
	}

	private static void SetupRest(RestObject restObject, FigurizerOptions options) {
		restObject.gameObject.SetActive(true);
		restObject.Skin(options.restSkinner);
		// Rests are always scaled by length type, but are moved by type only when repositionRests
		// is set.
		RestScaler.ScaleRest(restObject.BodyTransform, restObject.Event.Length.Type);
		if (options.repositionRests) {
			RestScaler.PositionRest(restObject.BodyTransform, restObject.Event.Length.Type);
		}
	}

	/// <summary>
	/// Figures and positions must have the same count and order. Each figure's local x scale is set
	/// from options.scale.
	/// </summary>
	private static void PositionFigures(List<LastingEventObject> figures, List<Vector3> positions, FigurizerOptions options) {
		for (int i = 0; i < figures.Count; i++) {
			figures[i].transform.localPosition = positions[i];
			figures[i].transform.SetLocalScaleXAndKeepAspect(options.scale);
		}
	}

	/// <summary>
	/// Positions start cumulative from initialPosition. If maxSize is positive they are rescaled,
	/// and then they are optionally centred.
	/// </summary>
	private static void GetFigurePositions(List<Vector3> results, List<LastingEvent> events, FigurizerOptions options) {
        GetPositions(results, events, options);
        if(options.maxSize > 0) {
            float span = results.Last().x - options.initialPosition.x;
            if(options.wasteLastEventSize) {
                // Counting the last event's own length in the span leaves room after the last
                // figure when rescaling.
                span += GetEventLength(events.Last(), options);
            }
            // Scales the x positions so the span equals maxSize times noteDistanceMultiplier,
            // keeping initialPosition.x fixed; a single event with no span stays at initialPosition.
            var scaleRatio = span > 0f ? options.maxSize / span : 0f;
            var reduction = options.initialPosition.x * scaleRatio * options.noteDistanceMultiplier - options.initialPosition.x;
            for(var i = 0; i < results.Count; i++) {
                var position = results[i];
                // For example, with initial x 0, multiplier 10, maxSize 6 and positions 0, 10 and
                // 30, the span is 30 and the ratio 0.2, giving 0, 20 and 60. With initial x 5 the
                // reduction is 5, so x stays at 5.
                position.x = position.x * scaleRatio * options.noteDistanceMultiplier - reduction;
                results[i] = position;
            }
        }
		// Subtracts half the first-to-last offset from every position. The first position is
		// initialPosition, so the row ends up centred on it: with initial 0, positions 0 and 60
		// become -30 and 30.
		if (options.centerFigurePositions) {
			Vector3 center = results.Last() - results[0];
			center /= 2;
			for (int i = 0; i < results.Count; i++) {
				results[i] -= center;
			}
		}
	}

	/// <summary>
	/// Each figure sits at initialPosition plus the summed lengths of all earlier events, so the
	/// last event's length is never added. An empty event list still yields one position.
	/// </summary>
	private static void GetPositions(List<Vector3> results, List<LastingEvent> events, FigurizerOptions options) {
		float x = 0;
		for (int i = 0; i < events.Count - 1; i++) {
			results.Add(options.initialPosition + new Vector3(x, 0, 0));
			x += GetEventLength(events[i], options);
		}
		results.Add(options.initialPosition + new Vector3(x, 0, 0));
	}

	/// <summary>
	/// A stretchable layout compresses lengths to length^(1/distancePowerValue). With the default
	/// 1.5, a length of 4 becomes about 2.52 and 0.25 about 0.40, before multiplying by
	/// noteDistanceMultiplier.
	/// </summary>
	private static float GetEventLength(LastingEvent lastingEvent, FigurizerOptions options) {
		float result;
		if (options.stretchable) {
			result = Mathf.Pow(lastingEvent.Length.Value, 1.0f / options.distancePowerValue);
		} else {
			result = lastingEvent.Length.Value;
		}
		return result * options.noteDistanceMultiplier;
	}
}
