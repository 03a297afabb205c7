/*
 * Builds a scrollable grid of every beat sequence type, with one set of slots for animated notes
 * and one for static notes, each created on first use and kept. SetOptions picks the set that
 * matches the options, points the scroll view at its parent and locks slots whose notes are not
 * unlocked unless all notes are shown. Showing all notes goes through a confirmation dialog, while
 * hiding them is immediate. Clicking a slot reports its type and its index within its set to the
 * callback given to Init.
 */
using Functional;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FigureLibraryGrid : MonoBehaviour
{
	[SerializeField]
	private LibraryFigureSlotButton figurePrefab;

	[Header("UI References")]
	[Space]
	[SerializeField]
	private Canvas canvas;
	[SerializeField]
	private Button backButton;
	[SerializeField]
	private Button toggleFacesButton;
	[SerializeField]
	private Button showAllNotesButton;
	[SerializeField]
	private Button hideAllNotesButton;

	[Header("References")]
	[Space]
	[SerializeField]
	private ScrollRect scrollRect;
	[SerializeField]
	private RectTransform animatedFiguresParent;
	[SerializeField]
	private RectTransform staticFiguresParent;

	[Header("Utils")]
	[Space]
	[SerializeField]
	private GameObject contents;
	[SerializeField]
	private GameObject anchoringArea;

	private readonly List<LibraryFigureSlotButton> animatedFigures = new List<LibraryFigureSlotButton>();
	private readonly List<LibraryFigureSlotButton> staticFigures = new List<LibraryFigureSlotButton>();
	/// <summary>
	/// Refers to animatedFigures or staticFigures, whichever SetOptions chose last.
	/// </summary>
	private List<LibraryFigureSlotButton> figures;
	private RectTransform currentParent;
	private UnityAction<BeatSequenceType, int> onFigureClick;
	private bool showAllNotes;
	private FigurizerOptions figurizerOptions;

	public List<LibraryFigureSlotButton> Figures => figures;

	private void OnValidate()
	{
		if (canvas == null) canvas = GetComponent<Canvas>();
	}

	public void SetEnabled(bool value)
	{
		contents.SetActive(value);
		canvas.GetComponent<GraphicRaycaster>().enabled = value;
	}

	public void SetEnabledButtons(bool value)
	{
		foreach (Transform child in anchoringArea.transform) child.gameObject.SetActive(value);
	}

	/// <summary>
	/// Slot clicks call the onFigureClick stored here, read at click time.
	/// </summary>
	public void Init(UnityAction onBackButtonClick, UnityAction onToggleFacesButtonClick, UnityAction<BeatSequenceType, int> onFigureClick)
	{
		// Main navigation
		backButton.onClick.AddListener(onBackButtonClick);
		toggleFacesButton.onClick.AddListener(onToggleFacesButtonClick);

		// Optional navigation
		showAllNotesButton.onClick.AddListener(() => OnShowAllNotesToggleClick(true));
		hideAllNotesButton.onClick.AddListener(() => OnShowAllNotesToggleClick(false));
		hideAllNotesButton.gameObject.SetActive(false);

		if (Userdata.HasFeature(AppFeatures.Figurator))
		{
			// The option shows only below level 8, sub-level 1: level 7, or level 8 sub-level 0,
			// show it; level 8 sub-level 1 and level 9 do not.
			bool showOptionToUnlockAllFigures = (UserProfile.Active.Level < 8 || (UserProfile.Active.Level == 8 && UserProfile.Active.SubLevel < 1));
			showAllNotesButton.gameObject.SetActive(showOptionToUnlockAllFigures);
		}
		else
		{
			showAllNotesButton.gameObject.SetActive(false);
		}

		this.onFigureClick = onFigureClick;
	}

	public void SetOptions(FigurizerOptions figurizerOptions, bool? showAllNotes = null)
	{
		this.figurizerOptions = figurizerOptions;
		bool useAnimatedNotes = figurizerOptions.useAnimatedNotes;
		figures = useAnimatedNotes ? animatedFigures : staticFigures;
		currentParent = useAnimatedNotes ? animatedFiguresParent : staticFiguresParent;

		if (figures.Count == 0) // Only instantiate the figures once
		{
			InstantiateFigures(figurizerOptions, currentParent, figures);
			foreach (var figure in figures) figure.RefreshAnimators();
		}
		// A null showAllNotes keeps the earlier choice; lock states are recomputed on every call.
		SetShowAllNotes(showAllNotes ?? this.showAllNotes);

		scrollRect.content = currentParent;
		animatedFiguresParent.gameObject.SetActive(useAnimatedNotes);
		staticFiguresParent.gameObject.SetActive(!useAnimatedNotes);
	}

	/// <summary>
	/// Types of the active set in grid order: all of them when showing all notes, else only
	/// unlocked slots.
	/// </summary>
	public List<BeatSequenceType> GetAllShownNotes() => Figures.Filter(f => showAllNotes || !f.IsLocked).Map(f => f.SequenceType).ToList();

	private void UpdateShowAllNotesToggle(bool isOn)
	{
		showAllNotesButton.gameObject.SetActive(!isOn);
		hideAllNotesButton.gameObject.SetActive(isOn);
	}

	private void OnShowAllNotesToggleClick(bool isOn)
	{
		if (isOn)
		{
			ConfirmationDialog.Create(Language.Get("figures-library-see-all-warning"),
				onAccept: () => OnConfirmShowAllNotes(true));
		}
		else OnConfirmShowAllNotes(false);
	}

	private void OnConfirmShowAllNotes(bool showAllNotes)
	{
		SetOptions(figurizerOptions, showAllNotes);
		UpdateShowAllNotesToggle(showAllNotes);
	}

	private void SetShowAllNotes(bool showAllNotes)
	{
		this.showAllNotes = showAllNotes;
		// A slot is locked only when all notes are hidden and its type is not unlocked.
		foreach (LibraryFigureSlotButton figure in figures) figure.IsLocked = !showAllNotes && !BeatSequences.IsNoteUnlocked(figure.SequenceType);
	}

	/// <summary>
	/// Sets figurizerOptions.parent to this transform before creating slots. Each slot's index is
	/// its list position, captured per iteration, so the third slot created reports 2.
	/// </summary>
	private void InstantiateFigures(FigurizerOptions figurizerOptions, Transform parent, List<LibraryFigureSlotButton> figures)
	{
		figurizerOptions.parent = this.transform;

		foreach (var beatSequenceType in BeatSequences.GetSequenceTypes())
		{
			var figure = Instantiate(figurePrefab, parent, false);
			figure.SetFigure(beatSequenceType, figurizerOptions, false, SpriteMaskInteraction.VisibleInsideMask, canvas.sortingLayerID);
			int index = figures.Count;
			figure.Button.onClick.AddListener(() => onFigureClick(beatSequenceType, index));
			figures.Add(figure);
		}
	}

	/// <summary>
	/// Only slots whose figures parent is active get their animators refreshed.
	/// </summary>
	public void RefreshAnimations()
	{
		foreach (var figure in Figures) if (figure.FiguresParent.gameObject.activeSelf) figure.RefreshAnimators();
	}
}
