using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Time-signature picker beside the figure on the details page: cycles 4/4, 3/4 and 2/4, plays one
/// measure of the chosen signature on the metronome and moves a marker to each figure as it plays.
/// </summary>
public class FigureLibraryTimeSignature : MonoBehaviour
{
	/// <summary>
	/// The details page plays its notes at 80 bpm, so the measure and the marker follow that tempo.
	/// </summary>
	private const float Bpm = 80f;

	private static readonly TimeSignatureEvent[] timeSignatures =
	{
		new TimeSignatureEvent(0f, 4, new BeatLength(BeatLengthType.Quarter)),
		new TimeSignatureEvent(0f, 3, new BeatLength(BeatLengthType.Quarter)),
		new TimeSignatureEvent(0f, 2, new BeatLength(BeatLengthType.Quarter)),
	};

	[SerializeField]
	private FigureLibraryMetronome metronome;
	[SerializeField]
	private TextMeshProUGUI beatsPerMeasureText;
	[SerializeField]
	private TextMeshProUGUI beatUnitText;
	[SerializeField]
	private Transform metronomeMarker;

	private int timeSignatureIndex;
	private float initialMarkerX;
	private IReadOnlyList<LastingEventObject> figures;
	private Coroutine markerRoutine;

	public TimeSignatureEvent TimeSignature => timeSignatures[timeSignatureIndex];

	public event Action<TimeSignatureEvent> OnTimeSignatureChanged;

	/// <summary>
	/// The marker's place in the scene is its start, where it waits while nothing plays.
	/// </summary>
	private void Awake()
	{
		initialMarkerX = metronomeMarker.localPosition.x;
		RefreshTexts();
	}

	public void OnNextTimeSignatureButtonClick()
	{
		ChangeTimeSignature(1);
	}

	public void OnPreviousTimeSignatureButtonClick()
	{
		ChangeTimeSignature(-1);
	}

	public void SetInitialMetronomePositionX()
	{
		Vector3 position = metronomeMarker.localPosition;
		position.x = initialMarkerX;
		metronomeMarker.localPosition = position;
	}

	/// <summary>
	/// The figures the marker walks over; null (a locked figure) leaves nothing to play.
	/// </summary>
	public void SetFigures(IReadOnlyList<LastingEventObject> figures)
	{
		this.figures = figures;
	}

	/// <summary>
	/// A figure is playable when its total length fits in one measure: a whole note does not fit in
	/// 3/4. No figures is never playable.
	/// </summary>
	public bool CanPlayNoteInOneMeasure()
	{
		if (figures == null || figures.Count == 0) return false;
		float length = 0f;
		foreach (LastingEventObject figure in figures) length += figure.Event.Length.Value;
		return length <= TimeSignature.Length();
	}

	/// <summary>
	/// Restarts the measure from its first beat.
	/// </summary>
	public void Play()
	{
		Stop();
		metronome.Play(TimeSignature, Bpm);
		if (figures != null) markerRoutine = StartCoroutine(MoveMarker());
	}

	public void Stop()
	{
		metronome.Stop();
		this.StopAndNullCoroutine(ref markerRoutine);
		SetInitialMetronomePositionX();
	}

	private void ChangeTimeSignature(int step)
	{
		timeSignatureIndex = (timeSignatureIndex + step + timeSignatures.Length) % timeSignatures.Length;
		RefreshTexts();
		OnTimeSignatureChanged?.Invoke(TimeSignature);
	}

	/// <summary>
	/// The beat unit shows as its fraction of a whole note: a quarter (1 beat) shows 4.
	/// </summary>
	private void RefreshTexts()
	{
		beatsPerMeasureText.text = TimeSignature.BeatsPerMeasure.ToString();
		beatUnitText.text = ((int)(4f / TimeSignature.BeatUnitLength.Value)).ToString();
	}

	/// <summary>
	/// Stands over each figure for its length at 80 bpm, then goes back to the start.
	/// </summary>
	private IEnumerator MoveMarker()
	{
		for (int i = 0; i < figures.Count; i++)
		{
			Vector3 position = metronomeMarker.position;
			position.x = figures[i].transform.position.x;
			metronomeMarker.position = position;
			yield return new WaitForSeconds(figures[i].Event.Length.Value * 60f / Bpm);
		}
		SetInitialMetronomePositionX();
		markerRoutine = null;
	}
}
