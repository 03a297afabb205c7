using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Third page of the figure library: the family tree of note values, one row a generation, each
/// row lasting a whole note (one whole, two halves, four quarters, eight eighths, sixteen
/// sixteenths).
/// </summary>
public class FigureLibraryTree : MonoBehaviour
{
	[Header("UI References")]
	[Space]
	[SerializeField]
	private Canvas canvas;
	[SerializeField]
	private Button backButton;
	[SerializeField]
	private Button toggleFacesButton;

	/// <summary>
	/// One parent a row, the whole note's first; row i holds 2^i notes.
	/// </summary>
	[Header("Figures")]
	[Space]
	[SerializeField]
	private Transform[] rows;

	[Header("Utils")]
	[Space]
	[SerializeField]
	private GameObject contents;
	[SerializeField]
	private GameObject anchoringArea;

	private readonly List<LastingEventObject> figures = new List<LastingEventObject>();
	private readonly List<LastingEventObject> rowFigures = new List<LastingEventObject>();
	private FigurizerOptions figurizerOptions;
	private FigurizerOptions drawnFigurizerOptions;

	public void SetEnabled(bool value)
	{
		contents.SetActive(value);
		canvas.GetComponent<GraphicRaycaster>().enabled = value;
	}

	public void SetEnabledButtons(bool value)
	{
		foreach (Transform child in anchoringArea.transform) child.gameObject.SetActive(value);
	}

	public void Init(UnityAction onBackButtonClick, UnityAction onToggleFacesButtonClick)
	{
		backButton.onClick.AddListener(onBackButtonClick);
		toggleFacesButton.onClick.AddListener(onToggleFacesButtonClick);
	}

	/// <summary>
	/// The options are kept, but the rows are only drawn while the page is visible, and redrawn
	/// only when the options differ from the drawn ones.
	/// </summary>
	public void SetOptions(FigurizerOptions figurizerOptions, bool isLearningSequence)
	{
		this.figurizerOptions = figurizerOptions;
		// A learning sequence keeps one note style, as the details page does.
		toggleFacesButton.gameObject.SetActive(!isLearningSequence);
		if (!contents.activeSelf) return;
		if (drawnFigurizerOptions != figurizerOptions) DrawRows();
		FigureCreator.RefreshAnimators(figures);
	}

	private void DrawRows()
	{
		FigureCreator.DestroyAll(figures);
		figures.Clear();
		for (int i = 0; i < rows.Length; i++)
		{
			// Writes into the shared options object, so the parent is set right before each Create.
			figurizerOptions.parent = rows[i];
			FigureCreator.Create(rowFigures, GetRowEvents(1 << i), figurizerOptions);
			figures.AddRange(rowFigures);
			// The figures are sprites, drawn on the dialog canvas' sorting layer.
			foreach (Transform child in rows[i].IterateChildrenRecursively())
			{
				SpriteRenderer spriteRenderer = child.GetComponent<SpriteRenderer>();
				if (spriteRenderer != null) spriteRenderer.sortingLayerID = canvas.sortingLayerID;
			}
		}
		drawnFigurizerOptions = figurizerOptions;
	}

	/// <summary>
	/// count notes of a whole note's count-th part each, one after the other: 4 gives four
	/// quarters.
	/// </summary>
	private static List<LastingEvent> GetRowEvents(int count)
	{
		List<LastingEvent> events = new List<LastingEvent>(count);
		BeatLength length = BeatLength.CreateFromPowerOfTwo(count);
		for (int i = 0; i < count; i++) events.Add(new NoteEvent(i * length.Value, length, 0, 0));
		return events;
	}
}
