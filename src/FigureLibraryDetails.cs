/*
 * Shows one figure from a list of beat sequence types with its localized titles and description,
 * and plays it at 80 BPM through a NotesSoundPlayer while the time signature object animates. Init
 * wires the buttons and creates the player, then SetOptions selects the figure and rebuilds the
 * view. Next and previous step through the list with wrap-around. In learning mode the back and
 * faces buttons hide, the next button pulses until the last figure, where forward appears instead,
 * and each selection autoplays. Starting a play, navigating or changing the time signature calls
 * StopPlay first, so one playback runs at a time.
 */
using DG.Tweening;
using Functional;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FigureLibraryDetails : MonoBehaviour
{
	[SerializeField]
	private Canvas canvas;

	[Header("UI References")]
	[Space]
	[SerializeField]
	private Button backButton;
	[SerializeField]
	private Button forwardButton;
	[SerializeField]
	private Button toggleFacesButton;
	[SerializeField]
	private Button treeButton;
	[SerializeField]
	private Button nextFigureButton;
	[SerializeField]
	private Button previousFigureButton;
	[SerializeField]
	private ScrollRect descriptionScrollRect;

	[Header("Figure")]
	[Space]
	[SerializeField]
	private LibraryFigureSlotButton figure;
	[SerializeField]
	private LibraryFigureSlotRestButton restFigure;
	[SerializeField]
	private TextMeshProUGUI title;
	[SerializeField]
	private TextMeshProUGUI smallTitle;
	[SerializeField]
	private TextMeshProUGUI description;
	[SerializeField]
	private FigureLibraryTimeSignature timeSignatureObject;

	[Header("Utils")]
	[Space]
	[SerializeField]
	private GameObject contents;
	[SerializeField]
	private GameObject anchoringArea;

	/// <summary>
	/// Built on the first learning-mode refresh and reused afterwards; it loops without end, so it
	/// is paused by rewinding rather than finishing.
	/// </summary>
	private DG.Tweening.Sequence animateNextFigureButtonSequence;

	private List<BeatSequenceType> sequenceTypes;
	/// <summary>
	/// Index into sequenceTypes of the shown figure, -1 until SetOptions sets it.
	/// </summary>
	private int selectedFigureIndex = -1;
	private bool isLearningSequence;
	/// <summary>
	/// Handle of the running DoAnimatedPlay coroutine, stopped and cleared by StopPlay.
	/// </summary>
	private Coroutine animatedPlayRoutine;
	public bool IsLocked { get; private set; } = false;

	/// <summary>
	/// Captures the text between square brackets; SetupFigure turns these spans, first one first,
	/// into colored TextMeshPro links.
	/// </summary>
	private readonly Regex HyperlinkRegex = new Regex(@"\[([^]]+)\]");
	private const string LinkColor = "#FFE481";

	private NoteEvent _noteFailSoundTemplate;
	/// <summary>
	/// Built on first use and reused for every failed-play signal.
	/// </summary>
	private NoteEvent noteFailSoundTemplate
	{
		get
		{
			return _noteFailSoundTemplate ?? (_noteFailSoundTemplate = new NoteEvent(0f, new BeatLength(1f), 0, 0));
		}
	}

	private FigurizerOptions figurizerOptions;
	private NotesSoundPlayer notesPlayer;

	/// <summary>
	/// Per figure type, the targets for the bracketed spans of its description, in order of
	/// appearance; spans without a target keep their plain brackets.
	/// </summary>
	private static readonly Dictionary<BeatSequenceType, List<string>> figureDescriptionHyperlinks = new Dictionary<BeatSequenceType, List<string>>
	{
		[BeatSequenceType.QuarterNoteHalfNote] = new List<string>
		{
			"https://www.musicapp.example/redirect/app-link/youtube-quarter-and-half"
		}
	};

	/// <summary>
	/// Subscribed here and removed in OnDestroy, so shown texts follow language changes.
	/// </summary>
	public virtual void Awake()
	{
		Language.OnLanguageChanged += SetLanguage;
	}

	/// <summary>
	/// Editor-time fill-in of unassigned references from children; references already set are left
	/// alone.
	/// </summary>
	private void OnValidate()
	{
		if (canvas == null) canvas = GetComponentInChildren<Canvas>();
		if (figure == null) figure = GetComponentInChildren<LibraryFigureSlotButton>();
		if (restFigure == null) restFigure = GetComponentInChildren<LibraryFigureSlotRestButton>();
	}

	/// <summary>
	/// Undoes Init: removes the time signature handler and destroys the player's GameObject.
	/// </summary>
	private void OnDestroy()
	{
		Language.OnLanguageChanged -= SetLanguage;
		timeSignatureObject.OnTimeSignatureChanged -= UpdateTimeSignature;
		if (notesPlayer != null) Destroy(notesPlayer.gameObject);
	}

	/// <summary>
	/// Disabling the raycaster keeps the hidden view from taking clicks.
	/// </summary>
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
	/// Must run once before SetOptions, because it creates the notes player that SetupFigure and
	/// StopPlay use. The player's 80 BPM matches the 80 in DoAnimatedPlay's waits, and the current
	/// time signature is applied before later changes are subscribed to.
	/// </summary>
	public void Init(UnityAction onToggleFacesButtonClick, UnityAction onTreeButtonClick, UnityAction onBackButtonClick, UnityAction onForwardButtonClick)
	{
		// Main navigation
		toggleFacesButton.onClick.AddListener(onToggleFacesButtonClick);
		// Leaving for the tree also pauses the pulsing next button, which back and forward do not.
		treeButton.onClick.AddListener(() =>
		{
			StopPlay();
			StopNextButtonAnimation();
			onTreeButtonClick();
		});
		nextFigureButton.onClick.AddListener(DetailsRequestNextFigure);
		previousFigureButton.onClick.AddListener(DetailsRequestPreviousFigure);

		// Figure
		figure.Button.onClick.AddListener(() => PlayFigure());
		restFigure.Button.onClick.AddListener(PlayFigureRest);

		// Navigation
		backButton.onClick.AddListener(() =>
		{
			StopPlay();
			onBackButtonClick();
		});
		forwardButton.onClick.AddListener(() =>
		{
			StopPlay();
			onForwardButtonClick();
		});

		notesPlayer = NotesSoundPlayer.Initialize();
		notesPlayer.ForceActiveRestSounds = true;
		notesPlayer.SetBpm(80);
		UpdateTimeSignature(timeSignatureObject.TimeSignature);
		timeSignatureObject.OnTimeSignatureChanged += UpdateTimeSignature;
		timeSignatureObject.SetInitialMetronomePositionX();
	}

	/// <summary>
	/// Null or omitted arguments keep the stored values, except isLocked, which is set on every
	/// call and defaults to false. The figure is only rebuilt while the contents are active, but
	/// the buttons are refreshed every time.
	/// </summary>
	public void SetOptions(FigurizerOptions figurizerOptions = null, List<BeatSequenceType> sequenceTypes = null, int? selectedFigureIndex = null, bool? isLearningSequence = null, bool isLocked = false)
	{
		if (figurizerOptions != null) this.figurizerOptions = figurizerOptions;
		if (sequenceTypes != null) this.sequenceTypes = sequenceTypes;
		if (selectedFigureIndex.HasValue) this.selectedFigureIndex = selectedFigureIndex.Value;
		if (isLearningSequence.HasValue) this.isLearningSequence = isLearningSequence.Value;
		IsLocked = isLocked;

		if (contents.activeSelf)
		{
			SetupFigure();
			figure.RefreshAnimators();
		}
		RefreshButtons();

		// Autoplay waits half a second inside DoAnimatedPlay.
		if (this.isLearningSequence) PlayFigure(delay: 0.5f);
	}

	/// <summary>
	/// Outside learning mode previous, next and back show and forward hides. In learning mode with
	/// 5 types, index 0 hides previous, and index 4 hides next and shows forward in its place.
	/// </summary>
	private void RefreshButtons()
	{
		bool showPrevious = true;
		bool showNext = true;
		bool showForward = false;
		bool showBack = true;
		if (isLearningSequence)
		{
			showBack = false;
			showPrevious = (selectedFigureIndex > 0);
			showNext = (selectedFigureIndex < sequenceTypes.Count - 1);
			if (showNext) StartNextFigureButtonAnimation(nextFigureButton);
			else showForward = true;
			toggleFacesButton.gameObject.SetActive(false);
		}
		previousFigureButton.gameObject.SetActive(showPrevious);
		nextFigureButton.gameObject.SetActive(showNext);
		forwardButton.gameObject.SetActive(showForward);
		backButton.gameObject.SetActive(showBack);
	}

	/// <summary>
	/// Waits one frame so the scroll position is set after the new text is laid out; 1 is the top
	/// of a vertical ScrollRect.
	/// </summary>
	private IEnumerator MoveDescriptionTextToTopOfScrollRect()
	{
		yield return null;
		descriptionScrollRect.verticalNormalizedPosition = 1f;
	}

	private void DetailsRequestNextFigure()
	{
		StopPlay();
		SetOptions(selectedFigureIndex: WrapIndex(selectedFigureIndex + 1));
	}

	private void DetailsRequestPreviousFigure()
	{
		StopPlay();
		SetOptions(selectedFigureIndex: WrapIndex(selectedFigureIndex - 1));
	}

	/// <summary>
	/// Wraps both ways; adding count offsets C#'s negative remainder, e.g. with 5 types, -1 gives
	/// (-1 % 5 + 5) % 5 = 4 and 5 gives 0.
	/// </summary>
	int WrapIndex(int index)
	{
		int count = sequenceTypes.Count;
		return ((index % count) + count) % count;
	}

	private void StopNextButtonAnimation()
	{
		animateNextFigureButtonSequence.Rewind(true);
	}

	/// <summary>
	/// The first call builds a size pulse: grow to 1.5 times the size in 0.2 s, shrink back in 0.4
	/// s, rest 0.4 s, repeat. Later calls resume that same sequence.
	/// </summary>
	private void StartNextFigureButtonAnimation(Button button)
	{
		if (animateNextFigureButtonSequence == null)
		{
			RectTransform buttonTransform = (RectTransform)button.transform;
			Vector2 initialSize = buttonTransform.sizeDelta;
			animateNextFigureButtonSequence = DOTween.Sequence()
					.Append(buttonTransform.DOSizeDelta(initialSize * 1.5f, 0.2f))
					.AppendInterval(0.0f)
					.Append(buttonTransform.DOSizeDelta(initialSize, 0.4f))
					.AppendInterval(0.4f)
					.SetLoops(-1)
					.Play();
		}
		else
		{
			animateNextFigureButtonSequence.Play();
		}
	}

	/// <summary>
	/// Acts only when figure.SetFigure returns true: it stops playback, fills the texts (question
	/// marks when locked) and the rest figure, and gives the time signature object the figure's
	/// event objects, or null when locked.
	/// </summary>
	private void SetupFigure()
	{
		BeatSequenceType beatSequenceType = sequenceTypes[selectedFigureIndex];
		if (figure.SetFigure(beatSequenceType, figurizerOptions, IsLocked, default, canvas.sortingLayerID))
		{
			timeSignatureObject.Stop();
			notesPlayer.StopSequence();

			if (IsLocked)
			{
				title.text = "???";
				smallTitle.text = "???";
				description.text = "???";
				restFigure.SetFigure(BeatSequenceType.None, figurizerOptions, IsLocked, default, canvas.sortingLayerID);
				timeSignatureObject.SetFigures(null);
			}
			else
			{
				// Writes the raw localized description, whose bracketed spans are turned into
				// links below.
				SetLanguage();

				// Hyperlinks
				string descriptionText = description.text;
				var matches = HyperlinkRegex.Matches(descriptionText);
				for (int i = 0; i < matches.Count; i++)
				{
					string hyperlinkUrl = GetBSTHyperlink(beatSequenceType, i);
					if (hyperlinkUrl == null) break;
					// $1 is the captured text, so the brackets themselves are dropped.
					hyperlinkUrl = $"<link={hyperlinkUrl}><color={LinkColor}>$1</color></link>";
					descriptionText = HyperlinkRegex.Replace(descriptionText, hyperlinkUrl, 1);
				}
				description.text = descriptionText;

				restFigure.SetFigure(beatSequenceType, figurizerOptions, IsLocked, default, canvas.sortingLayerID);
				timeSignatureObject.SetFigures(figure.EventObjects);
			}
			StartCoroutine(MoveDescriptionTextToTopOfScrollRect());
		}
	}

	/// <summary>
	/// Null when the type has no list or the index is past its end, which ends the link loop.
	/// </summary>
	private static string GetBSTHyperlink(BeatSequenceType beatSequenceType, int linkIndex)
	{
		if (!figureDescriptionHyperlinks.TryGetValue(beatSequenceType, out List<string> links)) return null;
		if (linkIndex >= links.Count) return null;
		return links[linkIndex];
	}

	/// <summary>
	/// Localization keys are built from the enum value's name, so renaming a value needs matching
	/// keys.
	/// </summary>
	private string GetTitle(BeatSequenceType sequenceType)
	{
		return Language.Get($"sequence-name-{sequenceType}");
	}

	private string GetSmallTitle(BeatSequenceType sequenceType)
	{
		return Language.Get($"sequence-{sequenceType}");
	}

	private string GetDescription(BeatSequenceType sequenceType)
	{
		return Language.Get($"sequence-description-{sequenceType}");
	}

	private void SetLanguage()
	{
		// Nothing is shown before SetOptions, and a locked figure keeps its texts hidden.
		if (sequenceTypes == null || IsLocked) return;
		BeatSequenceType beatSequenceType = sequenceTypes[selectedFigureIndex];
		title.text = GetTitle(beatSequenceType);
		smallTitle.text = GetSmallTitle(beatSequenceType);
		description.text = GetDescription(beatSequenceType);
	}

	/// <summary>
	/// Plays only when the time signature object allows a note in one measure; otherwise it sounds
	/// the fail note and pulses the time signature.
	/// </summary>
	private void PlayFigure(float delay = 0f)
	{
		if (timeSignatureObject.CanPlayNoteInOneMeasure())
		{
			StopPlay();
			animatedPlayRoutine = StartCoroutine(DoAnimatedPlay(figure.EventObjects, delay));
		}
		else SignalImpossiblePlay();
	}

	/// <summary>
	/// The rest equivalent goes straight to the player as a sequence, without the per-note
	/// animation coroutine.
	/// </summary>
	private void PlayFigureRest()
	{
		if (timeSignatureObject.CanPlayNoteInOneMeasure())
		{
			StopPlay();
			timeSignatureObject.Play();
			notesPlayer.PlaySequence(BeatSequenceTypeExtensions.GetLastingEvents(restFigure.RestEquivalent));
		}
		else SignalImpossiblePlay();
	}

	private void StopPlay()
	{
		// Stops the coroutine, the time signature object and the player together, so no sound
		// outlives the animation.
		this.StopAndNullCoroutine(ref animatedPlayRoutine);
		timeSignatureObject.Stop();
		notesPlayer.StopSequence();
	}

	/// <summary>
	/// Waits each note's length at 80 BPM: a length of 1 waits 1 × 60 / 80 = 0.75 s, a length of 2
	/// waits 1.5 s. With animated notes each note's jump restarts before its sound plays.
	/// </summary>
	private IEnumerator DoAnimatedPlay(IReadOnlyList<LastingEventObject> lastingEventObjects, float delay = 0f)
	{
		if (delay > 0f) yield return new WaitForSeconds(delay);

		timeSignatureObject.Play();
		for (int i = 0; i < lastingEventObjects.Count; i++)
		{
			LastingEventObject lastingEventObject = lastingEventObjects[i];

			if (figurizerOptions.useAnimatedNotes)
			{
				var animatedNoteObject = lastingEventObject.GetComponent<AnimatedNoteObject>();
				if (animatedNoteObject != null)
				{
					animatedNoteObject.StopJumpAnimation();
					animatedNoteObject.DoJumpAnimation(false, false);
				}
			}

			notesPlayer.PlayNote(lastingEventObject.Event);
			yield return new WaitForSeconds(lastingEventObject.Event.Length.Value * 60f / 80f);
		}
	}

	private void SignalImpossiblePlay()
	{
		notesPlayer.PlayNoteFail(noteFailSoundTemplate);

		// Completing running tweens first keeps repeated fails from stacking scales; the signature
		// then jumps to 1.15 in 0.01 s and returns to 1 over 0.19 s.
		timeSignatureObject.transform.DOComplete();
		timeSignatureObject.transform.DOScale(1.15f, 0.01f).OnComplete(() =>
		{
			timeSignatureObject.transform.DOScale(1f, 0.19f);
		});
	}

	/// <summary>
	/// A null time signature skips the sequencer reset but still stops playback.
	/// </summary>
	private void UpdateTimeSignature(TimeSignatureEvent timeSignature)
	{
		if (timeSignature != null) notesPlayer.ResetSequencer(timeSignature);
		StopPlay();
	}
}
