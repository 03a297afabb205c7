/*
 * Shows one exercise as sheet music. SetExercise sets the title and the previous/next buttons. For
 * drum and rhythm games it also loads the exercise's MIDI file, splits it into measures and draws
 * each measure's figures in its own space with a listen button. Other game types show the
 * missing-sheet view. The handlers share the options, song, measures and notes player filled in
 * here, so SetExercise must run first. Listening stops the totem audio, and navigation and play
 * only raise events for other code to act on. doReturn undoes the setup: it disables input, stops
 * playback, fades the theme back in and destroys the figures.
 */
using System;
using System.Collections.Generic;
using Logic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Raised with no data after playback stops; the listener decides which exercise comes before.
/// </summary>
public class SheetGoToPreviousExerciseEvent
{
}

public class SheetGoToNextExerciseEvent
{
}

/// <summary>
/// Raised by the play button with the exercise now shown.
/// </summary>
public class EnterExerciseEvent
{
	public ExerciseInfo ExerciseInfo;
}

public class SheetDetailsScreen : MonoBehaviour
{
	#region Fields
	[SerializeField]
	private TextMeshProUGUI levelText;
	[SerializeField]
	private TextMeshProUGUI gameTypeText;

	public Transform FiguresParent;
	public Transform MovingParent;

	public GameObject TimeSignature;
	[SerializeField]
	private TextMeshProUGUI timeSignatureUpper;
	[SerializeField]
	private TextMeshProUGUI timeSignatureLower;

	public ScrollRect SheetScrollRect;
	public Transform MissingParent;
	public TotemAudioPlayer TotemAudioPlayer;

	public GameObject ListenButtonObject;
	public GameObject StyleButtonObject;
	public Button NextExerciseButton;
	public Button PreviousExerciseButton;

	public GameObject MeasureSpacePrefab;
	
	[Space]
	[SerializeField]
	private InputContextComponent inputContext;

	/// <summary>
	/// Holds the figures of every measure so they can be destroyed together.
	/// </summary>
	private readonly List<LastingEventObject> allFigures = new List<LastingEventObject>();
	/// <summary>
	/// Filled by FigureCreator.Create for one measure at a time; its contents are then added to
	/// allFigures.
	/// </summary>
	private readonly List<LastingEventObject> currentFigures = new List<LastingEventObject>();
	
	private ExerciseInfo exerciseInfo;
	/// <summary>
	/// Created once by setupOptions and kept between exercises, so style choices and the parent set
	/// per measure carry over.
	/// </summary>
	private FigurizerOptions options;
	private NotesSoundPlayer notesPlayer;
	private Song song;
	private List<Measure> measures;
	#endregion
	
	#region Setup & Usage

	/// <summary>
	/// The handlers are attached only while the screen is enabled, so a hidden screen ignores
	/// language and size changes.
	/// </summary>
	private void OnEnable()
	{
		Language.OnLanguageChanged += OnLanguageChanged;
		ScreenManager.ScreenSizeChanged += OnScreenSizeChanged;
	}

    private void OnDisable()
	{
        Language.OnLanguageChanged -= OnLanguageChanged;
		ScreenManager.ScreenSizeChanged -= OnScreenSizeChanged;
	}

	private void OnScreenSizeChanged(ScreenManager.ScreenSizeChangeEventArgs obj)
	{
		StartCoroutine(OnScreenSizeChangedRoutine());
	}

	System.Collections.IEnumerator OnScreenSizeChangedRoutine()
	{
		// Waiting a frame lets the layout take the new size before scrolling back to the top.
		yield return null; //Usually takes a frame or two :)
		SheetScrollRect.verticalNormalizedPosition = 1;
	}

	private void OnLanguageChanged()
	{
		// Rebuilds both texts so they use the new language.
		SetupTitle(exerciseInfo);
	}
	
	public void SetExercise(TotemPiece piece, Sprite totemSprite)
	{
		// Options must exist before instantiateExercise reads them.
		setupOptions();
		inputContext.Enable();
		gameObject.SetActive(true);
		
		// The notes player is created once and reused for later exercises.
		if(notesPlayer == null)
			notesPlayer = NotesSoundPlayer.Initialize();
		
		exerciseInfo = piece.ExerciseInfo;

		// A duration of 0 silences the theme at once; doReturn fades it back in.
		ThemeAudioSource.Instance.FadeOut(0);
		SetupTitle(exerciseInfo);

		FigureCreator.DestroyAll(allFigures);
		allFigures.Clear();
		
		FiguresParent.DestroyAllChildren();
		MovingParent.DestroyAllChildren();
		
		// Each button is usable only when a linked piece exists, and it is written only when its
		// state changes.
		var canGoToNextPiece = piece.NextPiece != null;
		if(NextExerciseButton.interactable != canGoToNextPiece)
			NextExerciseButton.interactable = canGoToNextPiece;
		
		var canGoToPrevPiece = piece.PreviousPiece != null;
		if(PreviousExerciseButton.interactable != canGoToPrevPiece)
			PreviousExerciseButton.interactable = canGoToPrevPiece;

		// Only the played songs (drum and rhythm) load and draw the notes; the other types show the
		// missing-sheet view with listening and style switching disabled.
		switch (exerciseInfo.GameType)
		{
			case GameType.Drum:
			case GameType.Rhythm:
				TimeSignature.SetActive(true);
				MissingParent.gameObject.SetActive(false);
				ListenButtonObject.GetComponent<Button>().interactable = true;
				StyleButtonObject.GetComponent<Button>().interactable = true;
				instantiateExercise();
				// A normalized position of 1 is the top of the sheet.
				SheetScrollRect.verticalNormalizedPosition = 1;
				break;

			case GameType.Choice:
			case GameType.Puzzle:
			case GameType.Math:
			case GameType.Rain:
				MissingParent.gameObject.SetActive(true);
				TimeSignature.SetActive(false);
				ListenButtonObject.GetComponent<Button>().interactable = false;
				StyleButtonObject.GetComponent<Button>().interactable = false;
				break;
			default:
				break;
		}
	}

	private void setupOptions()
	{
		if(options==null)
		{
			// These values are applied only when options is first created.
			options = FigurizerOptions.GetDefaultOptions();
			options.initialPosition = new Vector3(-480, -40, 0);
			options.noteDistanceMultiplier = 1f;
			options.maxSize = 1350f;
			options.scale = 40;
			options.stretchable = false;
			options.parent = FiguresParent;
			options.useAnimatedNotes = true;
			options.repositionRests = true;
			options.wasteLastEventSize = true;
		}
	}

	private void SetupTitle(ExerciseInfo exerciseInfo)
	{
		levelText.text = string.Format("{0}: {1}", string.Format(Language.Get("totem-x"), RVUtils.ConvertToRomanNumeral(exerciseInfo.TotemNum)), Progress.GetExerciseName(exerciseInfo, false));
		gameTypeText.text = Language.Get("game-type-" + exerciseInfo.GameType);
	}

	private void instantiateExercise()
	{
		// For example, totem 2, exercise 3 gives "Exercises/2/3.mid".
		var filepath = string.Format("Exercises/{0}/{1}.mid", exerciseInfo.TotemNum, exerciseInfo.ExerciseNum);
		song = MidiReader.Load(filepath, new int[] { 1 });

		// Measures keep their own events and time signature, which the per-measure listen buttons
		// play.
		measures = Measure.CalculateMeasuresFrom(song.LastingEvents, song.TimeSignatures);

		notesPlayer.SetBpm(UserProfile.Active.Difficulty.DefaultBpm());
		notesPlayer.LoadSounds(song.LastingEvents);

		// Only the first time signature is shown, so the song needs at least one.
		timeSignatureUpper.text = song.TimeSignatures[0].BeatsPerMeasure + "";
		timeSignatureLower.text = song.TimeSignatures[0].BeatUnitLength.Type.ToPowerOfTwo() + "";
		
		FigureCreator.DestroyAll(allFigures);
		allFigures.Clear();

		for (int i = 0; i < measures.Count; i++)
		{
			var measure = measures[i];

			var measureSpace = createMeasureSpace(i);
			// Each measure's figures are placed under that measure's own space; after the loop,
			// options.parent points at the last one.
			options.parent = measureSpace;
			FigureCreator.Create(currentFigures, measure.LastingEvents, options);
			allFigures.AddRange(currentFigures);
		}

		foreach (var image in MovingParent.GetComponentsInChildren<SpriteRenderer>())
		{
			// The sprites under the scrolling parent show only inside the mask, so measures
			// outside the view are hidden.
			image.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
		}
	}

	private Transform createMeasureSpace(int index)
	{
		var measureSpaceObject = Instantiate(MeasureSpacePrefab);
		var measureSpace = measureSpaceObject.transform;

		// Measure spaces are added in order under MovingParent, so they follow the measure
		// indexes.
		measureSpace.SetParent(MovingParent);
		
		measureSpace.localScale = Vector3.one;
		
		var button = measureSpaceObject.GetComponentInChildren<Button>();

		// index is this call's own parameter, so each button plays the measure it was made for.
		button.onClick.AddListener(() => onMeasureListenButtonClick(index));

		return measureSpace;
	}
	#endregion
	
	#region Handlers
	private void doReturn()
	{
		inputContext.Disable();
		// Stops any note playback before the screen is hidden and its figures destroyed.
		notesPlayer.StopSequence();
		ThemeAudioSource.Instance.FadeIn();
		gameObject.SetActive(false);
		FigureCreator.DestroyAll(allFigures);
		allFigures.Clear();
	}
	
	public void OnTotemClick()
	{
		doReturn();
	}

	public void OnBackButtonClick()
	{
		doReturn();
	}

	public void OnStyleButtonClick()
	{
		// Animated notes use the large skinners and plain notes the medium ones.
		options.useAnimatedNotes = !options.useAnimatedNotes;

		if(options.useAnimatedNotes)
		{
			options.noteSkinner = new LargeNoteSkinner();
			options.restSkinner = new LargeRestSkinner();
			options.unionSkinner = new LargeUnionSkinner();
		}
		else
		{
			options.noteSkinner = new MediumNoteSkinner();
			options.restSkinner = new MediumRestSkinner();
			options.unionSkinner = new MediumUnionSkinner();
		}

		// Except for puzzles, the sheet is torn down and drawn again so the new skinners take
		// effect.
		if(exerciseInfo.GameType != GameType.Puzzle)
		{
			FigureCreator.DestroyAll(allFigures);
			allFigures.Clear();
			FiguresParent.DestroyAllChildren();
			MovingParent.DestroyAllChildren();
			instantiateExercise();
		}
	}

	private void onMeasureListenButtonClick(int index)
	{
		// Both players are stopped so only this measure is heard.
		this.TotemAudioPlayer.Stop();
		notesPlayer.StopSequence();

		// The sequencer is reset to the measure's own time signature before playing it.
		notesPlayer.ResetSequencer(measures[index].TimeSignature);
		notesPlayer.PlaySequence(measures[index].LastingEvents);
	}

	public void OnListenButtonClick()
	{
		this.TotemAudioPlayer.Stop();
		notesPlayer.StopSequence();

		// The whole song plays with its first time signature.
		notesPlayer.ResetSequencer(song.TimeSignatures[0]);
		notesPlayer.PlaySequence(song.LastingEvents);
	}

	public void OnPlayButtonClick()
	{
		Events.Raise(new EnterExerciseEvent {
			ExerciseInfo = exerciseInfo
		});
	}

	public void OnPreviousExerciseButtonClick()
	{
		// Playback stops before the event, since the listener may show another exercise.
		notesPlayer.StopSequence();
		Events.Raise(new SheetGoToPreviousExerciseEvent());
	}

	public void OnNextExerciseButtonClick()
	{
		notesPlayer.StopSequence();
		Events.Raise(new SheetGoToNextExerciseEvent());
	}
	#endregion
}
