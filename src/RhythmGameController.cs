/*
 * Runs a scrolling rhythm exercise whose clock counts beats. Measures from a song or random source
 * become note figures in pooled containers that slide toward a target, while a gameplay module
 * judges presses against the flat event list and reports hits, fails, ignored notes and trail
 * holds through callbacks. lastingEvents holds the events of every live measure in order, next to
 * measuresAndFigures; recycling the oldest measure removes its events and shifts the module's
 * indices to match. A reset rewinds the clock to -5 beats, and a coroutine then starts play,
 * metronome and backing track; unpausing performs a full reset.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RhythmGameController : MonoBehaviour
{
	#region Members

	private NotesSoundPlayer notesPlayer;
	private FigurizerOptions options;
	private GameplayLastingEvents gameplayLastingEvents;
	private RhythmGameplayModule gameplayModule;

	private Coroutine delayedAudioStartRoutine;

	/// <summary>
	/// Long note whose trail is being scored while the press is held; null when no trail is active.
	/// </summary>
	private LastingEvent eventOfHeldTrail;
	/// <summary>
	/// Trail progress already credited for eventOfHeldTrail, so each OnKeepPressing call adds only
	/// the gain since the last one.
	/// </summary>
	private float currentTrailMultiplier;

	private bool isPlaying;
	/// <summary>
	/// Playback position in beats, not seconds; negative during the lead-in after a reset.
	/// </summary>
	private float currentTime;
	private float bpm;
	/// <summary>
	/// Seconds per beat and beats per second; at 120 bpm these are 0.5 and 2.
	/// </summary>
	private float beatLength => (60f / bpm);
	private float speed => bpm / 60;
	/// <summary>
	/// Events of all live measures in play order; the gameplay module refers to them by index, so
	/// removing from the front must be matched by SubtractIndexOffset.
	/// </summary>
	private readonly List<LastingEvent> lastingEvents = new List<LastingEvent>();
	private readonly List<MeasureAndFigures> measuresAndFigures = new List<MeasureAndFigures>();
	private int currentlyPlayingMeasureIndex;

	private readonly PoolManager<NoteContainer> noteContainerPool =
			new PoolManager<NoteContainer>(Object.Instantiate, 1);

	/// <summary>
	/// Seconds added to the user's sound delay before the metronome is started.
	/// </summary>
	private const float ExtraDelayAdjustment = -0.03f;
	/// <summary>
	/// World units between the target object and the point where a note is exactly on time.
	/// </summary>
	private const float TargetPositionAdjustment = 1.5f;
	/// <summary>
	/// Beats cut from a note's length to get its trail; notes no longer than this have no trail.
	/// </summary>
	private const float TrailDurationReducer = 0.55f;
	private const int NumMetronomeBeatsAtStart = 4;
	/// <summary>
	/// Beats a measure stays after its last note ends before it is recycled; also given to the
	/// gameplay module.
	/// </summary>
	private const float DelayAfterLastNote = 1;

	#endregion

	#region Assets

	[Header("Assets")]
	[SerializeField] private NoteContainer noteContainerPrefab;
	[SerializeField] private Sprite FingerprintRight;
	[SerializeField] private Sprite FingerprintWrong;
	[SerializeField] private Sprite FingerprintAbsent;

	#endregion

	#region Objects

	[Header("Objects")]
	[SerializeField] private Transform poolParent;
	[SerializeField] private Transform TargetObject;
	[SerializeField] private Transform NotesParent;
	[SerializeField] private ScoreController scoreController;
	[SerializeField] private MetronomeController MetronomeController;
	[SerializeField] private ParticleSystem TrailParticleSystem;
	[SerializeField] private ParticleSystem TrailBurstParticleSystem;
	[SerializeField] private ParticleSystem BonfireParticleSystem;
	[SerializeField] private TutorialController Tutorial;
	[SerializeField] private BackingTrackPlayer BackingTrackPlayer;
	[Space]
	[SerializeField] private SpriteRenderer Fingerprint;

	#region Debug

	[Header("Debug")]
	[SerializeField] private SpriteRenderer AllowedOffsetMarker_Negative;
	[SerializeField] private SpriteRenderer AllowedOffsetMarker_Positive;
	[SerializeField] private SpriteRenderer ActualTargetMarker;

	#endregion

	#endregion

	#region Life Cycle

	/// <summary>
	/// Subscribes to input, pause, difficulty, reset and lives events; handlers such as OnPress use
	/// gameplayModule, which is only built in Start.
	/// </summary>
	private void Awake()
	{
		Events.AddListenersPack(this)
			.AddListener<InstrumentPressEvent>(OnPress)
			.AddListener<InstrumentReleaseEvent>(OnRelease)
			.AddListener<PauseGameEvent>(OnPause)
			.AddListener<DifficultyChangeEvent>(OnDifficultyChanged)
			.AddListener<ResetGameEvent>(OnReset)
			.AddListener<NoLivesLeftEvent>(OnNoLivesLeftEvent);
	}

	private void Start()
	{
		noteContainerPool.InitializePool(noteContainerPrefab, 2);

		notesPlayer = NotesSoundPlayer.Initialize();

		gameplayModule = new RhythmGameplayModule();
		gameplayModule.OnHitNote = OnHitNote;
		gameplayModule.OnFailNote = OnFailNote;
		gameplayModule.OnIgnoreNote = OnIgnoreNote;
		gameplayModule.OnHitRest = OnHitRest;
		gameplayModule.OnKeepPressing = OnKeepPressing;
		gameplayModule.OnEnd = OnGameplayEnd;
		gameplayModule.DelayAfterLastNote = DelayAfterLastNote;

		// Order matters: the module must exist before LoadExercise, whose SetBpmFromDifficulty
		// writes its allowed offset, and options must be filled before ResetGame, since marker
		// placement and measure creation read them.
		LoadExercise();

		options = FigurizerOptions.GetDefaultOptions();
		options.stretchable = false;
		options.noteDistanceMultiplier = 13;
		options.initialPosition = Vector3.zero;
		options.scale = 1.3f;
		options.useAnimatedNotes = true;
		options.useRunningAnimation = true;
		options.useFireEffect = true;
		options.useTrail = true;
		options.repositionRests = true;

		ResetGame();
	}

	/// <summary>
	/// Places the debug markers, hidden while debugMode is false. At speed 4/3 the allowed offset
	/// is 0.2 beats, so the offset markers sit 2.6 units either side of the target, while the
	/// actual target marker is 1.5 units to its right.
	/// </summary>
	private void SetupDebugCenas()
	{
		const bool debugMode = false;

		ActualTargetMarker.gameObject.SetActive(debugMode);
		AllowedOffsetMarker_Negative.gameObject.SetActive(debugMode);
		AllowedOffsetMarker_Positive.gameObject.SetActive(debugMode);

		var targetPosition = TargetObject.position;
		targetPosition.x += TargetPositionAdjustment;
		ActualTargetMarker.transform.position = targetPosition;

		targetPosition.x = GetXPositionForTime(-allowedTimeOffset) - TargetPositionAdjustment;
		AllowedOffsetMarker_Negative.transform.position = targetPosition;

		targetPosition.x = GetXPositionForTime(allowedTimeOffset) - TargetPositionAdjustment;
		AllowedOffsetMarker_Positive.transform.position = targetPosition;
	}

	private void Update()
	{
		if (!isPlaying)
		{
			return;
		}

		// At 120 bpm, a 0.016 s frame advances the clock by 0.032 beats.
		currentTime += Time.deltaTime * speed;

		gameplayModule.Update(
			lastingEvents
			, currentTime
		);

		// Each container is placed by its first figure, so that figure reaches the on-time point
		// when currentTime equals its event time.
		foreach (var measureAndFigure in measuresAndFigures)
		{
			var noteContainer = measureAndFigure.NoteContainer;
			noteContainer.transform.SetPositionX(GetXPositionOfNote(currentTime, noteContainer.Figures[0].Event));
		}

		// Spawns the following measure once the clock is within 2.5 beats of the newest measure's
		// last figure, unless the source is at its final measure.
		if (!gameplayLastingEvents.IsAtLastMeasure())
		{
			var lastFigure = measuresAndFigures.Last().NoteContainer.Figures.Last();
			if (currentTime > lastFigure.Event.Time - 2.5f)
			{
				CreateNextMeasure();
			}
		}

		// Moves on once the current measure's last figure has fully ended; the index never passes
		// the last measure in the list.
		if (currentlyPlayingMeasureIndex < measuresAndFigures.Count - 1)
		{
			var lastFigureInEndingMeasure = GetCurrentlyPlayingMeasureContainer().Figures.Last();
			if (currentTime > lastFigureInEndingMeasure.Event.EndTime())
			{
				currentlyPlayingMeasureIndex++;
			}
		}

		// Recycles the oldest measure DelayAfterLastNote beats after its last figure ends; the
		// decrement keeps currentlyPlayingMeasureIndex on the same container after the removal.
		if (measuresAndFigures.Count > 0)
		{
			var firstMeasureAndFigure = measuresAndFigures[0];
			var lastFigure = firstMeasureAndFigure.NoteContainer.Figures.Last();
			if (currentTime > lastFigure.Event.EndTime() + DelayAfterLastNote)
			{
				var offset = firstMeasureAndFigure.Measure.LastingEvents.Count;
				lastingEvents.RemoveRange(0, offset);
				gameplayModule.SubtractIndexOffset(offset);

				FigureCreator.DestroyAll(firstMeasureAndFigure.NoteContainer.Figures);
				noteContainerPool.AddToPool(firstMeasureAndFigure.NoteContainer, OnAddToPool);
				measuresAndFigures.Remove(firstMeasureAndFigure);
				currentlyPlayingMeasureIndex--;
			}
		}
	}

	/// <summary>
	/// Finite exercises use SongLastingEvents, which the score controller also receives; infinite
	/// ones use random measures and the score controller gets null. gameplayLastingEvents must be
	/// set before SetBpmFromDifficulty reads its starting bpm.
	/// </summary>
	private void LoadExercise()
	{
		SongLastingEvents songLastingEvents = null;
		if (!Overlord.CurrentExercise.IsInfinite())
		{
			songLastingEvents = new SongLastingEvents();
			gameplayLastingEvents = songLastingEvents;
		}
		else
		{
			gameplayLastingEvents = new RandomMeasuresLastingEvents();
		}

		scoreController.Setup(songLastingEvents);
		SetBpmFromDifficulty(UserProfile.Active.Difficulty);
		Events.Raise(new LoadTimeInfoEvent()
		{
			Bpm = gameplayLastingEvents.GetStartingBpm(),
			BeatsPerMeasure = gameplayLastingEvents.GetStartingBeatsPerMeasure()
		});
		Events.Raise(new GameTypeSelectEvent() { GameType = GameType.Rhythm });
	}

	#endregion

	#region Utility

	/// <summary>
	/// The allowed offset depends on speed, so the debug markers are placed again after the tempo
	/// changes.
	/// </summary>
	private void OnDifficultyChanged(DifficultyChangeEvent ev)
	{
		SetBpmFromDifficulty(ev.Difficulty);
		SetupDebugCenas();
	}

	/// <summary>
	/// Scales the source's starting bpm by difficulty, then passes the tempo to the notes player
	/// and the speed-dependent timing window to the module.
	/// </summary>
	private void SetBpmFromDifficulty(Difficulty difficulty)
	{
		bpm = difficulty.AdjustBpm(gameplayLastingEvents.GetStartingBpm());

		notesPlayer.SetBpm(bpm);
		gameplayModule.AllowedTimeOffset = allowedTimeOffset;
	}

	private NoteContainer GetCurrentlyPlayingMeasureContainer()
	{
		return measuresAndFigures[currentlyPlayingMeasureIndex].NoteContainer;
	}

	#endregion

	// user input
	#region Press and Release

	private void OnPress(InstrumentPressEvent ev)
	{
		if (!isPlaying)
		{
			return;
		}

		// An artificial press first releases any held note and ends trail scoring, because
		// artificial releases are dropped in OnRelease.
		if (ev.IsArtificial)
		{
			gameplayModule.Release();
			StopTailScoring();
		}

		gameplayModule.Press(
			lastingEvents
			, currentTime
			, ev.IsArtificial
		);
	}

	private void OnRelease(InstrumentReleaseEvent ev)
	{
		if (ev.IsArtificial)
		{
			return;
		}

		gameplayModule.Release();
		StopTailScoring();
	}

	#endregion

	#region Events

	/// <summary>
	/// Unpausing does not resume where play stopped: it resets the exercise, and the delayed-start
	/// coroutine turns play back on.
	/// </summary>
	private void OnPause(PauseGameEvent ev)
	{
		isPlaying = !ev.paused;
		if (isPlaying)
		{
			ResetGame();
			return;
		}

		this.StopAndNullCoroutine(ref delayedAudioStartRoutine);

		BackingTrackPlayer.Stop();
		PauseFigures();
	}

	private void PauseFigures()
	{
		foreach (var measureAndFigure in measuresAndFigures)
		{
			var figures = measureAndFigure.NoteContainer.Figures;
			FigureCreator.ChangeFigureFeatures(
				figures,
				(obj, m) =>
				{
					if (!obj.gameObject.activeSelf)
					{
						return;
					}

					m.ToggleRunning(false);
					m.PauseDust();
					m.SetAnimationSpeed(0f);
					// Infinite trail duration keeps trails from fading while frozen.
					m.SetTrailDuration(float.PositiveInfinity);
				}
			);
		}
	}

	private void OnReset(ResetGameEvent ev)
	{
		ResetGame();
	}

	/// <summary>
	/// Rebuilds play from the start: the clock goes to -5 beats so the first measure scrolls in,
	/// live containers are destroyed rather than pooled, and the source is reset before its first
	/// measure is created. isPlaying stays false until DelayedAudioStart sets it.
	/// </summary>
	private void ResetGame()
	{
		SetupDebugCenas();
		ResetFingerPrint();

		currentTime = -5f;
		gameplayModule.Reset();

		eventOfHeldTrail = null;
		TrailParticleSystem.Stop();
		currentTrailMultiplier = 0;

		isPlaying = false;
		currentlyPlayingMeasureIndex = 0;
		scoreController.ResetScores();

		foreach (var measureAndFigures in measuresAndFigures)
		{
			FigureCreator.DestroyAll(measureAndFigures.NoteContainer.Figures);
			Destroy(measureAndFigures.NoteContainer.gameObject);
		}
		measuresAndFigures.Clear();
		lastingEvents.Clear();

		gameplayLastingEvents.Reset();
		CreateNextMeasure();

		BackingTrackPlayer.Stop();

		MetronomeController.ResetMetronome();

		if (!Overlord.CurrentExercise.IsInfinite())
		{
			// The cast holds because LoadExercise uses SongLastingEvents for every non-infinite
			// exercise; with the microphone on, null is passed instead of the song's events.
			var song = (SongLastingEvents)gameplayLastingEvents;
			notesPlayer.LoadSounds(UserProfile.Active.UseMicrophone == true ? null : song.Song.LastingEvents);
		}
		else
		{
			notesPlayer.LoadAllSounds(UserProfile.Active.UseMicrophone);
		}

		var firstMeasure = gameplayLastingEvents.GetCurrentMeasure();
		notesPlayer.ResetSequencer(firstMeasure.TimeSignature);

		this.StopAndNullCoroutine(ref delayedAudioStartRoutine);
		delayedAudioStartRoutine = StartCoroutine(DelayedAudioStart());
	}

	/// <summary>
	/// Outside the tutorial, waits five frames before starting the clock. A positive delay waits
	/// before the metronome; a negative one starts it at once, moved ahead by that amount, and
	/// shortens the one-beat wait before the backing track. At 120 bpm with SoundDelay 0.01 s,
	/// delay is -0.02, so the metronome jumps 0.02 s ahead and the backing track starts 0.48 s
	/// later.
	/// </summary>
	private IEnumerator DelayedAudioStart()
	{
		if (!Overlord.IsTutorial)
		{
			for (int i = 0; i < 5; i++)
			{
				yield return null;
			}
		}

		isPlaying = true;
		var delay = Overlord.IsTutorial ? 0f : UserProfile.Active.SoundDelay + ExtraDelayAdjustment;
		var backingTrackDelay = beatLength;
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}

		MetronomeController.Play();

		if (delay < 0)
		{
			MetronomeController.MoveInTime(-delay);
			backingTrackDelay += delay;
		}

		yield return new WaitForSeconds(backingTrackDelay);
		BackingTrackPlayer.Play();
	}

	#endregion

	#region Measures

	/// <summary>
	/// Appends the measure's events to lastingEvents so module indices keep counting across
	/// measures, then builds its figures in a pooled container positioned by its first event.
	/// </summary>
	private void CreateNextMeasure()
	{
		var measure = gameplayLastingEvents.AdvanceToNextMeasure();
		lastingEvents.AddRange(measure.LastingEvents);

		var noteContainer = noteContainerPool.GetFromPool(noteContainerPrefab);
		noteContainer.gameObject.SetActive(true);
		noteContainer.transform.SetParent(NotesParent, false);
		measuresAndFigures.Add(new MeasureAndFigures { Measure = measure, NoteContainer = noteContainer });

		options.parent = noteContainer.transform;
		options.initialPosition = Vector3.zero;
		FigureCreator.Create(noteContainer.Figures, measure.LastingEvents, options);

		noteContainer.transform.SetPositionX(GetXPositionOfNote(currentTime, measure.LastingEvents[0]));
		FigureCreator.ChangeFigureFeatures(noteContainer.Figures,
			(obj, animator) =>
			{
				// Trail seconds are (beats - 0.55) * beatLength: a 2-beat note at 120 bpm gets
				// 0.725 s.
				if (obj.Event.Length.Value > TrailDurationReducer)
				{
					animator.SetTrailDuration((obj.Event.Length.Value - TrailDurationReducer) * beatLength);
				}
				else
				{
					animator.ToggleTrail(false);
				}
			});
	}

	private float GetXPositionOfNote(float currentTime, LastingEvent note)
	{
		return GetXPositionForTime(note.Time - currentTime);
	}

	/// <summary>
	/// Maps beats relative to now to world x at 13 units per beat from the on-time point; an event
	/// 1 beat ahead sits 14.5 units right of the target.
	/// </summary>
	private float GetXPositionForTime(float time)
	{
		return TargetObject.position.x + TargetPositionAdjustment + (time * options.noteDistanceMultiplier);
	}

	#endregion

	#region End

	private void OnNoLivesLeftEvent(NoLivesLeftEvent ev)
	{
		OnGameplayEnd();
	}

	/// <summary>
	/// Also reached from NoLivesLeftEvent; stops audio and the clock and freezes figures before
	/// ending the tutorial or opening the result dialog.
	/// </summary>
	private void OnGameplayEnd()
	{
		MetronomeController.ResetMetronome();
		BackingTrackPlayer.FadeOutAndStop();
		isPlaying = false;
		PauseFigures();

		ExerciseEnd();
	}

	private void ExerciseEnd()
	{
		if (Overlord.IsTutorial)
		{
			Tutorial.EndTutorial();
			return;
		}

		ExerciseFinishedDialog.Create_Rhythm(scoreController);
	}

	#endregion

	#region Debug

	/// <summary>
	/// Timing window in beats, narrower at higher speed: 0.2 at 80 bpm (speed 4/3), 0.16 at 120
	/// bpm.
	/// </summary>
	private float allowedTimeOffset => 0.2f * (1f - ((speed - 4f / 3f) * 0.3f));

	#endregion

	#region Gameplay Module Callbacks

	/// <summary>
	/// Progress is the time since the note's start over its trail length (length - 0.55), capped at
	/// 1, then scaled to the full note length. For a 2-beat note, 0.725 beats in gives progress 0.5
	/// and 1 credited in total; a full hold credits 2.
	/// </summary>
	private void OnKeepPressing()
	{
		if (eventOfHeldTrail == null)
		{
			return;
		}

		var start = eventOfHeldTrail.Time;
		var len = eventOfHeldTrail.Length.Value;
		var reducedLen = len - TrailDurationReducer;
		var progress = (Mathf.Min(currentTime - start, reducedLen)) / reducedLen;
		var delta = progress * len;

		scoreController.AddSecondaryProgress(delta - currentTrailMultiplier);
		currentTrailMultiplier = delta;

		if (progress >= 1)
		{
			TrailBurstParticleSystem.Play();
			StopTailScoring();
		}
	}

	/// <summary>
	/// Clears trail scoring so later OnKeepPressing calls add nothing.
	/// </summary>
	private void StopTailScoring()
	{
		eventOfHeldTrail = null;
		TrailParticleSystem.Stop();
		HideFingerprint();
		currentTrailMultiplier = 0;
	}

	private void OnHitNote(int index, float offsetFromCorrect, bool isArtificialBeat)
	{
		scoreController.AddCorrect();

		var note = lastingEvents[index];
		// Long notes start trail scoring and keep the fingerprint up until release; short ones
		// only flash it.
		if (note.Length.Value > TrailDurationReducer)
		{
			eventOfHeldTrail = note;
			TrailParticleSystem.Play();
			ShowFingerprint(FingerprintRight);
		}
		else
		{
			eventOfHeldTrail = null;
			ShowThenHideFingerprint(FingerprintRight);
		}

		// The note may sit in the next container, since the playing index only advances after the
		// current measure's last figure has ended.
		var foundNote = FindNoteInContainer(currentlyPlayingMeasureIndex, note);
		if (foundNote == null)
		{
			foundNote = FindNoteInContainer(currentlyPlayingMeasureIndex + 1, note);
		}

		foundNote.DoJumpAnimation(isCorrect: true, useColorBomb: true);

		// Note sounds are played here only in the tutorial or when the microphone is off.
		if (Overlord.IsTutorial || !UserProfile.Active.UseMicrophone)
		{
			notesPlayer.PlayNote(note);
		}
	}

	private AnimatedNoteObject FindNoteInContainer(int containerIndex, LastingEvent note)
	{
		// Matches figures by event reference, not by value.
		return (AnimatedNoteObject)measuresAndFigures[containerIndex].NoteContainer.Figures.Find(
			obj => obj.Event == note
		);
	}

	private void OnHitRest(int index)
	{
		scoreController.AddCorrect();
		ShowThenHideFingerprint(FingerprintRight);

		if (Overlord.IsTutorial || !UserProfile.Active.UseMicrophone)
		{
			notesPlayer.PlayNote(lastingEvents[index]);
		}
	}

	private void OnFailNote(int index, bool didSkipNote)
	{
		// Fails during the lead-in, before the clock reaches minus the timing window, are not
		// scored but still show the wrong fingerprint and play the fail sound.
		if (currentTime > -allowedTimeOffset)
		{
			scoreController.AddIncorrect();
		}

		ShowThenHideFingerprint(FingerprintWrong);

		notesPlayer.PlayNoteFail(lastingEvents[index], didSkipNote);
	}

	private void OnIgnoreNote(int index)
	{
		scoreController.AddIgnored();

		var note = lastingEvents[index];
		// Every ignored event is scored, but only notes get the fire, fingerprint and fail sound.
		if (note.Type != MusicEventType.Note)
		{
			return;
		}

		BonfireParticleSystem.Emit(5);
		FindNoteInContainer(currentlyPlayingMeasureIndex, note).SetFireEmission(15);

		ShowThenHideFingerprint(FingerprintAbsent);

		notesPlayer.PlayNoteFail(note, isPartOfBeatSequence: true);
	}

	#endregion

	#region Fingerprint Images

	/// <summary>
	/// Kills running fingerprint tweens and hides it at zero scale.
	/// </summary>
	private void ResetFingerPrint()
	{
		Fingerprint.transform.DOKill();
		Fingerprint.transform.localScale = Vector3.zero;
	}

	private void ShowThenHideFingerprint(Sprite sprite)
	{
		ShowFingerprint(sprite, HideFingerprint);
	}

	/// <summary>
	/// Pops the fingerprint to scale 2.5 in 0.15 s; ShowThenHideFingerprint passes HideFingerprint
	/// as the completion callback so it shrinks straight after.
	/// </summary>
	private void ShowFingerprint(Sprite sprite, TweenCallback action = null)
	{
		Fingerprint.sprite = sprite;
		Fingerprint.transform.DOScale(new Vector3(2.5f, 2.5f, 1f), .15f)
			.SetEase(Ease.OutBack)
			.OnComplete(action);
	}

	private void HideFingerprint()
	{
		Fingerprint.transform.DOScale(new Vector3(0, 0, 0), .15f);
	}

	#endregion

	/// <summary>
	/// Pool return callback: deactivates the container and moves it under poolParent.
	/// </summary>
	private void OnAddToPool(NoteContainer noteContainer)
	{
		noteContainer.gameObject.SetActive(false);
		noteContainer.transform.SetParent(poolParent, false);
	}

	/// <summary>
	/// The measure's event count tells Update how many entries to remove from lastingEvents when
	/// this container is recycled.
	/// </summary>
	private struct MeasureAndFigures
	{
		public NoteContainer NoteContainer;
		public Measure Measure;
	}
}
