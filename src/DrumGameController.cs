/*
 * Runs the drum rhythm game one measure at a time. Each measure's figures are built into a pooled
 * container, slid into place, and played against a clock counted in beats. callNewMeasure and
 * delayGameplay run side by side: one starts the metronome, notes and backing track, and the other
 * starts the clock and later opens input. Presses and releases go to RhythmGameplayModule, whose
 * hit, fail, ignore, rest and end callbacks add scores, spawn fingerprint marks, and move to the
 * next measure or end the exercise. Pausing freezes Update and every pauseRoutine wait. reset
 * returns containers to the pool, kills tracked tweens and starts the measure sequence again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Cyrolia.ProgressConsts;
using UnityEngine.SceneManagement;
using System;

public class DrumGameController : MonoBehaviour
{
    /// <summary>
    /// Live tweens started by this controller. Each one removes itself when killed, so StopTweens
    /// only sees tweens that still exist.
    /// </summary>
    private readonly HashSet<Tween> tweens = new HashSet<Tween>();
    /// <summary>
    /// Containers taken from the pool and not yet returned. OnAddToPool removes entries, which is
    /// what lets reset drain this list.
    /// </summary>
    private readonly List<NoteContainer> noteContainers = new List<NoteContainer>();
    private readonly PoolManager<NoteContainer> noteContainerPool = new PoolManager<NoteContainer>(original => Instantiate(original), capacity: 1);

    [Header("Prefabs")]
    [SerializeField] private SpriteRenderer FingerprintPrefab = null;
    [SerializeField] private NoteContainer NoteContainerPrefab = null;

    [Header("Controllers")]
    [SerializeField] private ScoreController scoreController = null;
    [SerializeField] private MetronomeController MetronomeController = null;
    [SerializeField] private TutorialController Tutorial = null;
    [SerializeField] private BackingTrackPlayer BackingTrackPlayer = null;

    [Header("Parents & Other")]
    [SerializeField] private Transform NotesParent = null;
    [SerializeField] private Transform FiguresStartLocation = null;
    [SerializeField] private Transform FiguresEndLocation = null;
    [SerializeField] private Transform MeasureStartLocation = null;
    [SerializeField] private Transform MeasureEndLocation = null;
    [SerializeField] private Transform HelperArrow = null;
    [SerializeField] private Transform FingerprintContainer = null;
    [SerializeField] private Transform PoolParent = null;

    [Header("Fingerprint Sprites")]
    [SerializeField] private Sprite FingerprintRight = null;
    [SerializeField] private Sprite FingerprintWrong = null;
    [SerializeField] private Sprite FingerprintAbsent = null;

    /// <summary>
    /// Seconds per beat, e.g. 0.5 at 120 bpm.
    /// </summary>
    private float beatLength => 60 / bpm;
    private float bpm;
    /// <summary>
    /// Beats per second. Update advances currentTime by this, so currentTime is measured in beats.
    /// </summary>
    private float speed => bpm / 60;
    /// <summary>
    /// Timing tolerance in beats, shrinking as tempo rises. At 80 bpm speed is 1.333 and the offset
    /// is 0.2. At 120 bpm speed is 2, (2 - 1.333) * 0.3 = 0.2, so the offset is 0.2 * 0.8 = 0.16.
    /// </summary>
    private float allowedTimeOffset => 0.2f * (1 - ((speed - 80f / 60f) * 0.3f));

    private NotesSoundPlayer notesPlayer;
    private FigurizerOptions options;
    private GameplayLastingEvents gameplayLastingEvents;
    private NoteContainer currentNoteContainer;
    private float helperMovementPerSecond;
    private RhythmGameplayModule gameplayModule;

    private bool isPlaying = false;
    /// <summary>
    /// True while a container is sliding in or out; Update and onPress do nothing then.
    /// </summary>
    private bool isInTransition = false;
    /// <summary>
    /// Opened by delayGameplay when the clock is half a beat short of measure.Time, and closed
    /// again by callNewMeasure and reset.
    /// </summary>
    private bool isInputEnabled = false;
    /// <summary>
    /// Clock in beats. delayGameplay sets it to measure.Time minus the measure's duration, and
    /// Update advances it.
    /// </summary>
    private float currentTime;
    /// <summary>
    /// Whether the backing track was playing when the game paused, so that resuming only restarts a
    /// track that had been running.
    /// </summary>
    private bool wasPlayingBackingTrackOnPause;

    /// <summary>
    /// Seconds a container takes to slide in or out. The lead-in before a measure's sounds also
    /// lasts this long.
    /// </summary>
    private const float transitionDuration = 2f;

    #region MonoBehaviour Methods

    /// <summary>
    /// Subscribes here and removes the same handlers in OnDestroy, so a destroyed controller
    /// receives no further events.
    /// </summary>
    private void Awake()
    {
        Events.AddListener<InstrumentPressEvent>(onPress);
        Events.AddListener<InstrumentReleaseEvent>(onRelease);
        Events.AddListener<PauseGameEvent>(onPause);
        Events.AddListener<DifficultyChangeEvent>(onDifficultyChanged);
        Events.AddListener<ResetGameEvent>(onReset);
        Events.AddListener<NoLivesLeftEvent>(onNoLivesLeftEvent);

        BackingTrackPlayer.OnStop += OnBackingTrackStop;
    }

    private void OnDestroy()
    {
        Events.RemoveListener<InstrumentPressEvent>(onPress);
        Events.RemoveListener<InstrumentReleaseEvent>(onRelease);
        Events.RemoveListener<PauseGameEvent>(onPause);
        Events.RemoveListener<DifficultyChangeEvent>(onDifficultyChanged);
        Events.RemoveListener<ResetGameEvent>(onReset);
        Events.RemoveListener<NoLivesLeftEvent>(onNoLivesLeftEvent);

        BackingTrackPlayer.OnStop -= OnBackingTrackStop;
    }

    private void Start()
    {
        notesPlayer = NotesSoundPlayer.Initialize();

        noteContainerPool.InitializePool(NoteContainerPrefab, 2, OnAddToPool);

        // The module must exist before LoadExercise, because setBpmFromDifficulty writes its
        // AllowedTimeOffset there; notesPlayer is also given the bpm at that point.
        gameplayModule = new RhythmGameplayModule();
        gameplayModule.OnHitNote = OnHitNote;
        gameplayModule.OnFailNote = OnFailNote;
        gameplayModule.OnIgnoreNote = OnIgnoreNote;
        gameplayModule.OnHitRest = OnHitRest;
        gameplayModule.OnEnd = OnGameplayEnd;

        LoadExercise();

        options = FigurizerOptions.GetDefaultOptions();
        options.noteDistanceMultiplier = 1f;
        // Figures must fit the width between the two measure markers. callNewMeasure and
        // delayGameplay also use this width to place and move the helper arrow.
        options.maxSize = MeasureEndLocation.position.x - MeasureStartLocation.position.x;
        options.scale = 1;
        options.stretchable = false;
        options.wasteLastEventSize = true;
        options.useAnimatedNotes = true;
        options.useDustEffect = true;
        options.useRunningAnimation = true;
        options.useShadow = true;
        options.repositionRests = true;

        // reset starts the first measure.
        reset();
    }

    private void LoadExercise()
    {
        SongLastingEvents song = null;
        // Finite exercises use a song sequence that is also handed to the score controller.
        // Infinite ones get random measures, and the score controller receives null.
        if (!Overlord.CurrentExercise.IsInfinite())
        {
            song = new SongLastingEvents();
            gameplayLastingEvents = song;
        }
        else
        {
            gameplayLastingEvents = new RandomMeasuresLastingEvents();
        }

        scoreController.Setup(song);
        // Bpm is set only after gameplayLastingEvents exists, because it is derived from that
        // sequence's starting bpm.
        setBpmFromDifficulty(UserProfile.Active.Difficulty);
        Events.Raise(new LoadTimeInfoEvent
        {
            Bpm = gameplayLastingEvents.GetStartingBpm(),
            BeatsPerMeasure = gameplayLastingEvents.GetStartingBeatsPerMeasure()
        });
        Events.Raise(new GameTypeSelectEvent { GameType = GameType.Drum });
    }
    #endregion

    #region Events
    private void onDifficultyChanged(DifficultyChangeEvent ev)
    {
        setBpmFromDifficulty(ev.Difficulty);
    }

    private void setBpmFromDifficulty(Difficulty difficulty)
    {
        // Difficulty rescales the sequence's starting bpm. The sound player and the module's
        // tolerance are updated together from the new value.
        bpm = difficulty.AdjustBpm(gameplayLastingEvents.GetStartingBpm());

        notesPlayer.SetBpm(bpm);
        gameplayModule.AllowedTimeOffset = allowedTimeOffset;
    }

    private void onPress(InstrumentPressEvent ev)
    {
        if (!isInputEnabled) return;

        Measure measure = gameplayLastingEvents.GetCurrentMeasure();
        // Presses are passed on only once the clock is within allowedTimeOffset beats of
        // measure.Time; earlier ones are dropped.
        if (isPlaying && !isInTransition && currentTime > measure.Time - allowedTimeOffset)
        {
            gameplayModule.Press(measure.LastingEvents, currentTime, ev.IsArtificial);
        }
    }

    private void onRelease(InstrumentReleaseEvent ev)
    {
        if (!isInputEnabled) return;

        gameplayModule.Release();
    }

    private void onPause(PauseGameEvent ev)
    {
        // Flipping isPlaying also halts Update and every pauseRoutine countdown.
        isPlaying = !ev.paused;
        if (isPlaying)
        {
            if (wasPlayingBackingTrackOnPause) BackingTrackPlayer.Play();
            wasPlayingBackingTrackOnPause = false;
        }
        else
        {
            // The track's state is remembered before pausing, so a track that was silent stays
            // silent on resume.
            wasPlayingBackingTrackOnPause = BackingTrackPlayer.IsPlaying;
            BackingTrackPlayer.Pause();
        }
    }

    private void onReset(ResetGameEvent ev)
    {
        reset();
    }

    #endregion

    #region Cycle Methods

    private void reset()
    {
        // Relies on the pool calling OnAddToPool, which removes the container from noteContainers.
        // The loop body itself never shrinks the list, so without that removal it would not end.
        while (noteContainers.Count > 0)
        {
            noteContainerPool.AddToPool(noteContainers[noteContainers.Count - 1], OnAddToPool);
        }
        StopTweens();
        stopAndReset(fadeOutBackingTrack: false);
        scoreController.ResetScores();
        gameplayLastingEvents.Reset();
        isPlaying = true;
        isInputEnabled = false;
        isInTransition = true;

        // StopCoroutine with a string only stops coroutines that were started by name, which is
        // how both of these are started.
        StopCoroutine("delayGameplay");
        StopCoroutine("callNewMeasure");
        StartCoroutine("callNewMeasure");
    }

    private void completeMeasureAndCallNext()
    {
        completeCurrentMeasure();

        // Another measure is requested unless the sequence reports it is at its last one; in that
        // case the exercise ends.
        if (!gameplayLastingEvents.IsAtLastMeasure())
        {
            StartCoroutine("callNewMeasure");
        }
        else
        {
            ExerciseEnd();
        }
    }

    private void completeCurrentMeasure()
    {
        isInTransition = true;
        // Sends the finished container to FiguresEndLocation. It returns to the pool when the
        // slide completes.
        MoveNoteContainer(currentNoteContainer, transitionDuration, destroyAtEnd: true);
        stopAndReset(fadeOutBackingTrack: true);
    }

    /// <summary>
    /// Timeline for one measure, counted in unpaused seconds from when the container starts
    /// sliding: the metronome starts at transitionDuration minus one beat, and the notes and
    /// backing track at transitionDuration. At 120 bpm that is 1.5 s and 2 s.
    /// </summary>
    private IEnumerator callNewMeasure()
    {
        gameplayLastingEvents.AdvanceToNextMeasure();
        Measure measure = gameplayLastingEvents.GetCurrentMeasure();

        currentNoteContainer = CreateNoteContainer();
        options.parent = currentNoteContainer.transform;
        FigureCreator.Create(currentNoteContainer.Figures, measure.LastingEvents, options);

        if (!Overlord.IsTutorial)
        {
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
        }

        // Input stays closed until delayGameplay opens it for this measure.
        gameplayModule.Reset();
        isInputEnabled = false;
        MoveNoteContainer(currentNoteContainer, transitionDuration, destroyAtEnd: false);

        // The arrow is parked one measure width to the left of the measure start. Update later
        // moves it right by that width over the measure's duration.
        float helperArrowX = MeasureStartLocation.position.x - options.maxSize;
        // Jumps any unfinished arrow tween to its end before the new move starts.
        HelperArrow.DOComplete();
        HelperArrow.DOMoveX(helperArrowX, transitionDuration - beatLength).SetEase(Ease.InQuad);

        notesPlayer.LoadSounds(measure.LastingEvents);
        notesPlayer.ResetSequencer(measure.TimeSignature);
        // Started without being awaited, so clock and input timing run in parallel with the sound
        // cues below.
        StartCoroutine("delayGameplay");

        yield return StartCoroutine(pauseRoutine(transitionDuration - beatLength));

        MetronomeController.Play();
        // If the game is paused at this moment, the metronome is paused straight away, so resuming
        // picks it up. The backing track below is handled the same way.
        if (!isPlaying) MetronomeController.Pause();

        yield return StartCoroutine(pauseRoutine(beatLength));

        notesPlayer.PlaySequence(measure.LastingEvents);

        BackingTrackPlayer.Play();
        if (!isPlaying) BackingTrackPlayer.Pause();
    }

    private IEnumerator delayGameplay()
    {
        // The user's sound delay shortens the lead-in, so the clock starts that many seconds
        // before transitionDuration. The tutorial ignores it.
        float soundDelay = Overlord.IsTutorial ? 0 : UserProfile.Active.SoundDelay;
        float leadInDurationWithoutDelay = transitionDuration - soundDelay;
        yield return StartCoroutine(pauseRoutine(leadInDurationWithoutDelay));

        isInTransition = false;
        Measure currentMeasure = gameplayLastingEvents.GetCurrentMeasure();
        // Arrow speed that covers maxSize in the measure's duration. A 4-beat measure at 120 bpm
        // lasts 2 s, so the arrow moves maxSize / 2 units per second.
        helperMovementPerSecond = options.maxSize / (currentMeasure.Duration() * beatLength);

        // The clock starts one measure's duration before measure.Time and reaches it as the arrow
        // finishes crossing its measure width.
        currentTime = currentMeasure.Time - currentMeasure.Duration();

        // Input opens when the clock is half a beat short of measure.Time. With 4 beats at 120 bpm
        // the wait is 2 - 0.25 = 1.75 s.
        yield return StartCoroutine(pauseRoutine(currentMeasure.Duration() * beatLength - beatLength / 2));

        isInputEnabled = true;
    }

    /// <summary>
    /// Shared by reset, which stops the backing track outright, and by completeCurrentMeasure,
    /// which fades it. Both paths also silence the metronome and notes and clear the fingerprints.
    /// </summary>
    private void stopAndReset(bool fadeOutBackingTrack)
    {
        MetronomeController.ResetMetronome();

        if (fadeOutBackingTrack)
        {
            BackingTrackPlayer.FadeOutAndStop();
        }
        else
        {
            BackingTrackPlayer.Stop();
        }

        notesPlayer.StopSequence();
        StartCoroutine(resetFingerprints());
    }

    #endregion

    #region Instantiations etc.

    private NoteContainer CreateNoteContainer()
    {
        // Containers come from the pool and are tracked in noteContainers until OnAddToPool
        // removes them.
        NoteContainer container = noteContainerPool.GetFromPool(NoteContainerPrefab);
        noteContainers.Add(container);

        container.gameObject.SetActive(true);
        container.transform.parent = NotesParent;
        container.transform.position = FiguresStartLocation.position;
        return container;
    }

    /// <summary>
    /// Waits the given number of seconds of unpaused time. Each frame's deltaTime counts only while
    /// isPlaying, so pausing stretches every wait in callNewMeasure and delayGameplay.
    /// </summary>
    private IEnumerator pauseRoutine(float duration)
    {
        while (duration > 0)
        {
            yield return null;
            if (isPlaying) duration -= Time.deltaTime;
        }
    }
    private void Update()
    {
        if (!isPlaying) return;
        if (isInTransition) return;

        // Arrow and clock advance together, one in world units and the other in beats.
        HelperArrow.AddToPositionX(Time.deltaTime * helperMovementPerSecond);
        currentTime += Time.deltaTime * speed;

        Measure measure = gameplayLastingEvents.GetCurrentMeasure();
        gameplayModule.Update(measure.LastingEvents, currentTime);
    }

    private void OnHitNote(int index, float offsetFromCorrect, bool isArtificialBeat)
    {
        // A hit earns a full point unless the offset reaches three quarters of the tolerance; then
        // the score scales down. With a 0.2 tolerance, an offset of 0.1 scores 1 and 0.16 scores 1
        // - 0.8 = 0.2.
        float scoreToAdd = 1;
        if (offsetFromCorrect >= allowedTimeOffset * 0.75f)
        {
            scoreToAdd -= offsetFromCorrect / allowedTimeOffset;
        }

        scoreController.AddCorrect(scoreToAdd);

        // Without posX, the mark appears at the helper arrow's current x.
        instantiateFingerprint(FingerprintRight);
        ((AnimatedNoteObject)currentNoteContainer.Figures[index]).DoJumpAnimation(jumpToMaxHeight: true);
    }

    private void OnHitRest(int index)
    {
        scoreController.AddCorrect(1);
        // Rest marks are placed under the rest's own figure rather than at the arrow.
        instantiateFingerprint(FingerprintRight, posX: currentNoteContainer.Figures[index].transform.position.x);
    }

    private void OnFailNote(int index, bool didSkipNote)
    {
        scoreController.AddIncorrect();
        instantiateFingerprint(FingerprintAbsent);
        Measure measure = gameplayLastingEvents.GetCurrentMeasure();
        notesPlayer.PlayNoteFail(measure.LastingEvents[index]);
    }

    private void OnIgnoreNote(int index)
    {
        scoreController.AddIgnored();
        // Only ignored notes get a wrong mark; ignored rests are only counted.
        if (gameplayLastingEvents.GetCurrentMeasure().LastingEvents[index].Type == MusicEventType.Note)
        {
            instantiateFingerprint(FingerprintWrong, posX: currentNoteContainer.Figures[index].transform.position.x);
        }
    }

    private void OnGameplayEnd()
    {
        completeMeasureAndCallNext();
    }

    private void onNoLivesLeftEvent(NoLivesLeftEvent ev)
    {
        // Ends the exercise without requesting another measure, even in the middle of the
        // sequence.
        completeCurrentMeasure();
        ExerciseEnd();
    }

    private void OnBackingTrackStop()
    {
        // A track that stopped on its own while the game was paused is not restarted on resume.
        wasPlayingBackingTrackOnPause = false;
    }

    private void ExerciseEnd()
    {
        if (Overlord.IsTutorial)
        {
            Tutorial.EndTutorial();
        }
        else
        {
            ExerciseFinishedDialog.Create_Drum(scoreController);
        }
    }

    #endregion

    #region Fingerprints

    private void instantiateFingerprint(Sprite sprite, float? posX = null)
    {
        SpriteRenderer fingerprint = Instantiate(FingerprintPrefab);

        float x = posX ?? HelperArrow.position.x;
        // Marks always sit at the arrow's height.
        float y = HelperArrow.position.y;
        Transform trans = fingerprint.transform;
        trans.position = new Vector3(x, y, -7);
        trans.parent = FingerprintContainer;
        fingerprint.sprite = sprite;

        // Pops the mark up to double size over a quarter second.
        Tween tween = trans.DOScale(new Vector3(2, 2, 1), 0.25f).SetEase(Ease.OutBack);
        CacheTween(tween);
    }

    private IEnumerator resetFingerprints()
    {
        foreach (Transform fingerprint in FingerprintContainer)
        {
            // Every mark shrinks to nothing over the same 0.75 s that the wait below uses.
            Tween tween = fingerprint.DOScale(Vector3.zero, 0.75f).SetEase(Ease.InBack);
            CacheTween(tween);
        }

        // Waits for the shrink to finish before removing the marks.
        yield return new WaitForSeconds(0.75f);
        FingerprintContainer.DestroyAllChildren();
    }

    #endregion

    #region Container moving

    void OnAddToPool(NoteContainer container)
    {
        // Empties and hides the container under PoolParent, so a reused container starts with no
        // figures.
        noteContainers.Remove(container);
        FigureCreator.DestroyAll(container.Figures);
        container.Figures.Clear();
        container.gameObject.SetActive(false);
        container.transform.SetParent(PoolParent);
    }

    private void MoveNoteContainer(NoteContainer noteContainer, float duration, bool destroyAtEnd = false)
    {
        // Departing containers go to FiguresEndLocation; arriving ones stop at
        // MeasureStartLocation.
        Transform target = destroyAtEnd ? FiguresEndLocation : MeasureStartLocation;
        Tween tween = noteContainer.transform.
            DOMoveX(target.position.x, duration).
            SetEase(Ease.OutQuad).
            OnComplete(() => OnEndContainerMove(noteContainer, destroyAtEnd));
        CacheTween(tween);
    }

    /// <summary>
    /// On arrival, animated notes stop their dust and running effects. On departure, the container
    /// goes back to the pool.
    /// </summary>
    private void OnEndContainerMove(NoteContainer noteContainer, bool destroyAtEnd)
    {
        if (destroyAtEnd)
        {
            noteContainerPool.AddToPool(noteContainer, OnAddToPool);
        }
        else
        {
            foreach (LastingEventObject lastingEvent in noteContainer.Figures)
            {
                if (lastingEvent is AnimatedNoteObject)
                {
                    AnimatedNoteObject noteObject = (AnimatedNoteObject)lastingEvent;
                    noteObject.SetDustEmission(0);
                    noteObject.ToggleRunning(false);
                }
            }
        }
    }

    #endregion

    #region DoTweens

    private void CacheTween(Tween tween)
    {
        // Registers an OnKill callback that removes the tween again, so the set only ever holds
        // live tweens.
        tweens.Add(tween);
        tween.OnKill(onTweenKilled);

        void onTweenKilled() => tweens.Remove(tween);
    }

    private void StopTweens()
    {
        foreach (Tween tween in tweens)
        {
            // Clearing OnKill first stops the callback from removing entries while the set is
            // being enumerated, which would throw. The set is cleared afterwards instead.
            tween.OnKill(null);
            tween.Kill(complete: false);
        }
        tweens.Clear();
    }

    #endregion
}

namespace Cyrolia.ProgressConsts { }
