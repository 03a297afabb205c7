/*
 * Runs a rhythm multiple-choice round in which three carts carry note figures: one holds the
 * measure that is played, two hold generated alternatives, and the player picks the matching cart.
 * ResetGame starts CallNextMeasure, which builds the carts, slides them in, starts the metronome,
 * plays the measure and shows the buttons. A choice scores the answer and runs
 * CompleteMeasureAndCallNext, which moves the carts out and calls the next measure until the last
 * one or the end of the game. Carts come from a pool and go back when their exit tween finishes,
 * and canClick, isListening and hasEnded are shared between the routines and the button handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Random = UnityEngine.Random;

public class ChoiceGameController : MonoBehaviour
{
    #region Inspector & Variables

    [Header("Assets")]
    [SerializeField] private BuffaloCart FiguresAndVehiclePrefab;

    [SerializeField] private AudioClip EntranceSound;
    [SerializeField] private AudioClip WinSound;
    [SerializeField] private AudioClip FailSound;

    [Header("Objects")]
    [SerializeField] private Transform NotesParent;
    [SerializeField] private GameObject ChoiceButtons;
    [SerializeField] private GameObject ListenButton;
    [SerializeField] private MetronomeController MetronomeController;
    [SerializeField] private ScoreController scoreController;
    [SerializeField] private TutorialController Tutorial;
    [SerializeField] private Transform SequencePoolParent;

    private float bpm;

    private NotesSoundPlayer notesPlayer;
    private MeasureAlternativesGenerator alternativeGenerator;
    private FigurizerOptions options;

    private GameplayLastingEvents gameplayLastingEvents;

    private readonly List<Measure> alternatives = new List<Measure>(3);
    private readonly List<BuffaloCart> carts = new List<BuffaloCart>(3);

    private int correctChoiceIndex;

    private bool isListening;
    private bool canClick;
    private bool hasEnded;

    private const float multipleChoicesDistance = 6f;
    private const float rotationDegrees = 5.5f;
    private const float bisonFallingDelay = 1.2f;
    private const float transitionDuration = 2f;

    /// <summary>
    /// Seconds per beat, taken from the exercise's starting bpm rather than the metronome's
    /// difficulty-adjusted bpm: 120 bpm gives 0.5 s.
    /// </summary>
    private float beatLength { get { return 60 / bpm; } }

    private readonly PoolManager<BuffaloCart> cartPool = new PoolManager<BuffaloCart>(Instantiate, 1);

    private Coroutine callNextMeasureRoutine;
    private Coroutine completeAndCallNextMeasureRoutine;

    private Tween cartsForwardAnimation;
    private Tween cartsBackwardAnimation;

    #endregion

    #region Lifecycle

    private void Awake()
    {
        Events.AddListener<ResetGameEvent>(OnReset);
        Events.AddListener<NoTimeLeftEvent>(OnNoTimeLeft);
        Events.AddListener<NoLivesLeftEvent>(OnNoLivesLeft);
    }

    private void OnDestroy()
    {
        Events.RemoveListener<ResetGameEvent>(OnReset);
        Events.RemoveListener<NoTimeLeftEvent>(OnNoTimeLeft);
        Events.RemoveListener<NoLivesLeftEvent>(OnNoLivesLeft);
    }

    private void Start()
    {
        // After a correct answer the three outgoing carts are still moving while three new ones
        // enter, which matches this pool size of six.
        cartPool.InitializePool(FiguresAndVehiclePrefab, 6, OnAddSequenceToPool);

        notesPlayer = NotesSoundPlayer.Initialize();
        alternativeGenerator = new MeasureAlternativesGenerator();

        SetupFigurizerOptions();

        LoadExercise();
        ResetGame();

        if (Overlord.IsTutorial)
            canClick = false;
    }

    #endregion

    #region Game Play

    public void ChoiceUp(int choice)
    {
        // In the tutorial only this handler scores, and it does not check canClick; Choice ignores
        // every click there.
        if (Overlord.IsTutorial)
            OnChoice(choice); // used in tutorial
    }

    public void Choice(int choice)
    {
        if (!canClick || Overlord.IsTutorial)
            return;

        OnChoice(choice);
    }

    private void OnChoice(int choice)
    {
        var wasCorrect = (choice == correctChoiceIndex);
        if (wasCorrect)
            scoreController.AddCorrect(1);
        else
            scoreController.AddIncorrect();

        SoundsPlayer.PlaySound(wasCorrect ? WinSound : FailSound, UserProfile.Active.AmbienceVolume);

        // Stopping the running CallNextMeasure keeps it from starting the timer or pausing the
        // metronome after the answer is in.
        StopCoroutine(callNextMeasureRoutine);
        StartCoroutine(CompleteMeasureAndCallNext(wasCorrect));
    }

    #endregion

    #region Exercise & Measures

    private void SetupFigurizerOptions()
    {
        options = FigurizerOptions.GetDefaultOptions();
        options.noteDistanceMultiplier = 1.0f;
        options.maxSize = 22;
        options.scale = 0.75f;
        options.stretchable = true;
        options.useAnimatedNotes = true;
        options.useShadow = true;
        options.repositionRests = true;
    }

    private void LoadExercise()
    {
        // Only a finite exercise passes its song events to the score controller; an infinite one
        // uses random measures and passes null.
        SongLastingEvents songEvents = null;

        if (!Overlord.CurrentExercise.IsInfinite())
        {
            songEvents = new SongLastingEvents();
            gameplayLastingEvents = songEvents;
        }
        else
        {
            gameplayLastingEvents = new RandomMeasuresLastingEvents();
        }

        scoreController.Setup(songEvents);

        bpm = gameplayLastingEvents.GetStartingBpm();

        notesPlayer.SetBpm(bpm);

        // MetronomeController takes bpm and beats per measure from this event to set its own speed
        // and tic-tac cycle.
        Events.Raise(new LoadTimeInfoEvent() { Bpm = bpm, BeatsPerMeasure = gameplayLastingEvents.GetStartingBeatsPerMeasure() });
        Events.Raise(new GameTypeSelectEvent() { GameType = GameType.Choice });
    }

    #endregion

    #region State

    private void OnReset(ResetGameEvent ev)
    {
        ResetGame();
    }

    private void ResetGame()
    {
        // Tweens are killed without completing, so their OnComplete callbacks do not return carts
        // to the pool after ClearAllFigureSequences has done it.
        StopTweens();
        StopAllCoroutines();
        ClearAllFigureSequences();

        gameplayLastingEvents.Reset();
        scoreController.ResetScores();

        ChoiceButtons.SetActive(false);
        ListenButton.SetActive(false);

        MetronomeController.ResetMetronome();
        MetronomeController.ForceDifficulty(Difficulty.Normal);

        hasEnded = false;

        callNextMeasureRoutine = StartCoroutine(CallNextMeasure());
    }

    #endregion

    #region Routines

    private IEnumerator CompleteMeasureAndCallNext(bool wasCorrect)
    {
        yield return StartCoroutine(CompleteCurrentMeasure(wasCorrect));

        // No next measure follows the last one or an ended game. callNextMeasureRoutine is
        // replaced so that the next OnChoice stops the new routine.
        if (!gameplayLastingEvents.IsAtLastMeasure() && !hasEnded)
        {
            callNextMeasureRoutine = StartCoroutine(CallNextMeasure());
            yield return callNextMeasureRoutine;
        }
    }

    private IEnumerator CompleteCurrentMeasure(bool wasCorrect)
    {
        // Must run before ExerciseEnd: PauseGameplay returns early once hasEnded is set, which
        // would leave the buttons, metronome and timer running.
        PauseGameplay();

        if (gameplayLastingEvents.IsAtLastMeasure())
        {
            ExerciseEnd();
        }

        // A wrong answer plays the fall animation and waits 1.2 s before the carts roll back to
        // the right; a right answer sends them on to the left at once.
        if (!wasCorrect)
        {
            PlayBuffalosFallAnimation();
            yield return new WaitForSeconds(bisonFallingDelay);
        }

        cartsBackwardAnimation = MoveCartsTween(transitionDuration, true, wasCorrect);
        cartsBackwardAnimation.onComplete += () => cartsBackwardAnimation = null;

        // At the last measure nothing follows, so the routine ends without waiting for the exit
        // tween.
        if (gameplayLastingEvents.IsAtLastMeasure())
            yield break;

        // A right answer does not wait, so the next carts enter while these leave; a wrong one
        // waits for the whole 2 s exit.
        if (!wasCorrect)
            yield return cartsBackwardAnimation.WaitForCompletion();
    }

    private IEnumerator CallNextMeasure()
    {
        // A stop that Listen left pending belongs to the measure before, not to this one.
        CancelInvoke();
        isListening = false;
        gameplayLastingEvents.AdvanceToNextMeasure();
        InstantiateMeasureAlternatives();

        if (!Overlord.IsTutorial)
        {
            // wait a bit for notes to rotate & stabilize
            for (var i = 0; i < 5; ++i)
                yield return null;
        }
    
        SoundsPlayer.PlaySound(EntranceSound, UserProfile.Active.AmbienceVolume);

        var measure = gameplayLastingEvents.GetCurrentMeasure();
        notesPlayer.LoadSounds(measure.LastingEvents);

        cartsForwardAnimation = MoveCartsTween(transitionDuration);
        cartsForwardAnimation.onComplete += () => 
        {
            cartsForwardAnimation = null;
        };

        // Starts the metronome one beat before the carts stop: with a 2 s transition at 120 bpm it
        // starts 1.5 s in.
        while (cartsForwardAnimation.Elapsed(true) < transitionDuration - beatLength)
            yield return null;

        MetronomeController.Play();
        yield return cartsForwardAnimation.WaitForCompletion();

        notesPlayer.ResetSequencer(measure.TimeSignature);
        notesPlayer.PlaySequence(measure.LastingEvents);

        PlayBuffalosIdleAnimation();

        PopInGameObject.PopChildren(ChoiceButtons);
        if (!Overlord.IsTutorial)
            PopInGameObject.Pop(ListenButton);

        canClick = true;

        // The timer starts after three quarters of a measure and the metronome pauses at its end:
        // 4 beats at 120 bpm give 1.5 s, then 0.5 s more.
        yield return new WaitForSeconds(measure.TimeSignature.BeatsPerMeasure * beatLength * 0.75f);

        scoreController.PlayTimer();

        yield return new WaitForSeconds(measure.TimeSignature.BeatsPerMeasure * beatLength * 0.25f);

        // A Listen replay that is still running keeps the metronome going; PauseMetronome stops it
        // when the replay ends.
        if (!isListening)
            MetronomeController.Pause();
    }

    /// <summary>
    /// Builds one sequence of joined tweens, so every cart and wheel moves together for the same
    /// duration. With moveLeft false the carts move back the other way.
    /// </summary>
    private Sequence MoveCartsTween(float duration, bool destroyAtEnd = false, bool moveLeft = true)
    {
        var seq = DOTween.Sequence();

        foreach (var cart in carts)
            AddCartToSequence(seq, cart, duration, destroyAtEnd, moveLeft);

        seq.Play();

        return seq;
    }

    private void AddCartToSequence(Sequence seq, BuffaloCart cart, float duration, bool destroyAtEnd, bool moveLeft)
    {
        var cartTransform = cart.transform;
        // Each cart shifts by the same fixed offset, added when moving left and subtracted
        // otherwise, with OutQuad for leftward moves and InQuad for rightward ones.
        var movement = cartTransform
            .DOLocalMove(cartTransform.localPosition + (moveLeft ? 1 : -1) * new Vector3(-48.786366f, 4.076608f, 0), duration)
            .SetEase(moveLeft ? Ease.OutQuad : Ease.InQuad)
            .Pause();

        // Each cart returns to the pool when its own movement finishes.
        if (destroyAtEnd)
            movement.OnComplete(() => ClearFigureSequence(cart));

        seq.Join(movement);

        foreach (var wheelTransform in cart.Wheels)
        {
            // Only entering carts get a random starting wheel angle. Every move then adds five
            // full turns (1800 degrees), negative when moving right.
            if (moveLeft && !destroyAtEnd)
                wheelTransform.Rotate(new Vector3(0, 0, Random.value * 360f));

            seq.Join(
                wheelTransform.DOLocalRotate(new Vector3(0, 0, (moveLeft ? 1 : -1) * 360 * 5), duration, RotateMode.LocalAxisAdd)
                    .SetEase(moveLeft ? Ease.OutQuad : Ease.InQuad)
                    .Pause());
        }
    }

    #endregion

    #region End Of The Game

    private void ExerciseEnd()
    {
        // A second call, from no time, no lives or the last measure, does nothing.
        if (hasEnded) return;

        hasEnded = true;

        if (Overlord.IsTutorial) 
        {
            Tutorial.EndTutorial();
            return;
        }

        ExerciseFinishedDialog.Create_Choice(scoreController);
    }

    private void OnNoTimeLeft(NoTimeLeftEvent ev)
    {
        PauseGameplay();
        notesPlayer.StopSequence();
        ExerciseEnd();
    }

    private void OnNoLivesLeft(NoLivesLeftEvent ev)
    {
        // Handled exactly like running out of time; OnNoTimeLeft does not read its argument, so
        // null is passed.
        OnNoTimeLeft(null);
    }

    #endregion

    #region Setup objects (instantiating & animating)

    private void InstantiateMeasureAlternatives()
    {
        List<Measure> alternativesList = null;
        Measure mainMeasure;

        // Makes up to 51 attempts. A failure logs the exception, rebuilds the event source back to
        // the same measure index and retries with the measure read afresh. A success breaks out
        // with attemptsCount equal to the number of failures.
        int attemptsCount = 0;
        do
        {
            mainMeasure = gameplayLastingEvents.GetCurrentMeasure();

            try
            {
                alternativesList = !Overlord.CurrentExercise.IsInfinite() ? 
                    alternativeGenerator.GenerateAlternativesForMainGame(mainMeasure, 2) : 
                    alternativeGenerator.GenerateRandomAlternatives(mainMeasure, 2);
                
                break;
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);

                // reset and go back to where we were:
                var measureIdx = gameplayLastingEvents.GetCurrentMeasureIndex();
                gameplayLastingEvents.Reset();
                // Calls AdvanceToNextMeasure measureIdx + 1 times after the reset: for index 2
                // that is three calls.
                for (var i = 0; i <= measureIdx; ++i)
                    gameplayLastingEvents.AdvanceToNextMeasure();
            }

            ++attemptsCount;
        } while (attemptsCount <= 50);

        // attemptsCount exceeds 50 only when all 51 attempts threw.
        if (attemptsCount > 50)
            Debug.LogError("Catastrophic nigh-infinite loop while generating measure alternatives.");

        alternatives.Clear();
        alternatives.Add(mainMeasure);
        alternatives.AddRange(alternativesList);

        // The carts are parented under NotesParent while it is turned by 5.5 degrees, and it is
        // turned back afterwards. Assigning transform.parent keeps world poses, so the carts end
        // up turned by -5.5 degrees about NotesParent compared with the positions set below.
        NotesParent.Rotate(new Vector3(0, 0, rotationDegrees));

        carts.Clear();

        if (Overlord.IsTutorial)
        {
            // Swapping the first two entries moves the main measure from index 0 to index 1 on the
            // tutorial's first measure; elsewhere the order is shuffled.
            if (gameplayLastingEvents.GetCurrentMeasureIndex() == 0)
            {
                alternatives.Swap(0, 1);
            }
        }
        else
        {
            alternatives.Shuffle();
        }

        // IndexOf finds the main measure after reordering, and OnChoice compares the clicked index
        // with it.
        correctChoiceIndex = alternatives.IndexOf(mainMeasure);

        for (var i = 0; i < 3; ++i)
        {
            var cart = cartPool.GetFromPool(FiguresAndVehiclePrefab);
            carts.Add(cart);

            cart.name = "Cart (measure " + gameplayLastingEvents.GetCurrentMeasureIndex() + ") [" + (i + 1) + "]";
            // Carts stack downward 6 units apart at x 40: y is 5.3, -0.7 and -6.7 for i = 0, 1 and
            // 2, and the vehicle z offsets are 0, -3 and -6.
            cart.transform.position = new Vector3(40f, 5.3f - multipleChoicesDistance * i, 0f);

            var vehicleOffset = new Vector3(0, 0, -i * 3);

            SetupCart(cart, vehicleOffset, NotesParent);
            // Figures for alternatives[i] are built under this cart's FiguresParent, so cart i
            // shows choice i.
            options.parent = cart.FiguresParent;
            FigureCreator.Create(cart.Figures, alternatives[i].LastingEvents, options);
        }

        PlayBuffalosWalkingAnimation();

        NotesParent.Rotate(new Vector3(0, 0, -rotationDegrees));
    }

    private void SetupCart(BuffaloCart cart, Vector3 vehicleOffset, Transform parent)
    {
        cart.gameObject.SetActive(true);
        cart.transform.parent = parent;
        // With maxSize 22 the vehicle sits at x 10.56 (22 × 0.48) and y -1, and at z 8 plus the
        // offset, giving 8, 5 or 2.
        cart.Vehicle.localPosition = new Vector3(options.maxSize * 0.48f, -1, 8) + vehicleOffset;
    }

    private void PlayBuffalosWalkingAnimation()
    {
        // Each cart starts the walk at a random normalized time, so their cycles differ.
        foreach (var cart in carts)
            cart.Animator.CrossFade("walk", 0.1f, -1, Random.value);
    }

    private void PlayBuffalosIdleAnimation()
    {
        foreach (var cart in carts)
            cart.Animator.CrossFade("idle", 0.1f, -1, Random.value);
    }

    private void PlayBuffalosFallAnimation()
    {
        foreach (var cart in carts)
            cart.Animator.CrossFade("fall", 0.1f);
    }

    #endregion

    #region Pause / Restore

    private void PauseGameplay()
    {
        if (hasEnded) return;

        PopInGameObject.UnPopChildren(ChoiceButtons);
        PopInGameObject.UnPop(ListenButton);

        canClick = false;
        MetronomeController.ResetMetronome();
        scoreController.PauseTimer();
    }

    public void OnListenButtonClick()
    {
        isListening = true;

        MetronomeController.ResetMetronome();
        // ResetMetronome sets the counter to 0, so this first beat plays the tac sound, and the
        // measure replays from the start.
        MetronomeController.AnimationTicTac();
        MetronomeController.Play();

        var measure = gameplayLastingEvents.GetCurrentMeasure();

        notesPlayer.StopSequence();
        notesPlayer.PlaySequence(measure.LastingEvents);

        var duration = measure.TimeSignature.BeatsPerMeasure * beatLength;

        // Cancels a pending stop from an earlier press, so the metronome pauses one full measure
        // after the latest press: 4 beats at 120 bpm is 2 s.
        CancelInvoke();
        Invoke("PauseMetronome", duration);
    }

    private void PauseMetronome()
    {
        MetronomeController.Pause();
        isListening = false;
    }

    #endregion

    #region Clear Objects

    private void OnAddSequenceToPool(BuffaloCart cart)
    {
        // Update(0) applies the idle pose now, before the object is deactivated.
        cart.Animator.Play("idle");
        cart.Animator.Update(0);

        cart.gameObject.SetActive(false);
        cart.transform.parent = SequencePoolParent;

        TransformUtils.CopyRecursively(cart.transform, FiguresAndVehiclePrefab.transform, TransformUtils.CopyTransformLocal);
    }

    private void ClearFigureSequence(BuffaloCart cart)
    {
        FigureCreator.DestroyAll(cart.Figures);
        cart.Figures.Clear();

        cartPool.AddToPool(cart, OnAddSequenceToPool);
    }

    private void ClearAllFigureSequences()
    {
        foreach (var cart in carts)
            ClearFigureSequence(cart);

        carts.Clear();
    }

    private void StopTweens()
    {
        if (cartsForwardAnimation != null)
        {
            cartsForwardAnimation.Kill();
            cartsForwardAnimation = null;
        }

        if (cartsBackwardAnimation != null)
        {
            cartsBackwardAnimation.Kill();
            cartsBackwardAnimation = null;
        }
    }

    #endregion
}
