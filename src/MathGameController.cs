/*
 * Runs a rhythm puzzle round in Unity. For each measure it plays the measure's notes and spawns
 * buoys holding note groups: the measure's own beat sequences plus random extra ones. The player
 * drags these groups between buoys and the ordered slots of a canoe. GotoNextMeasure is the
 * coroutine that drives each round, while drag events from the shared Events bus place, swap or
 * return groups; a displaced group goes to a matching empty buoy when one exists. When the canoe
 * holds the measure's sequences in order, the score rises and the canoe and buoys animate out, and
 * the canoe's out tween restarts GotoNextMeasure. The coroutines, tween callbacks and drag
 * handlers share flags such as canDragObject, isAnimatingCanoe and isAnimatingSwitchSequences to
 * gate input, and ResetGame and OnNoTimeLeft tear that state down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class MathGameController : MonoBehaviour {
  [Header("Prefabs")]
  [SerializeField]
  private Buoy BuoyPrefab;

  [SerializeField]
  private FigureGroup FigureGroupPrefab;

  [Header("Controllers")]
  [SerializeField]
  private ScoreController scoreController;

  [SerializeField]
  private MetronomeController MetronomeController;

  [SerializeField]
  private TutorialController Tutorial;

  [Header("References")]
  [SerializeField]
  private Camera Camera;

  [SerializeField]
  private Animator Xama;

  [SerializeField]
  private Canoe Canoe;

  [SerializeField]
  private SortingGroup DragParentSortingGroup;

  [Header("Other")]
  [SerializeField]
  private bool UseHighlights = true;

  [Header("Object Parents")]
  [SerializeField]
  private Transform BuoysParent;

  [SerializeField]
  private Transform PoolParent;

  [SerializeField]
  private Transform DragParent;

  [SerializeField]
  private Transform TopArea;

  [SerializeField]
  private Transform BottomArea;

  /// <summary>
  /// Tweens started here (buoy moves, buoy flashes, expel moves) are tracked so StopTweens can kill
  /// them on reset; each removes itself when killed.
  /// </summary>
  private readonly HashSet<Tween> tweens = new HashSet<Tween>();
  /// <summary>
  /// Buffer for the non-allocating point raycast in UpdateHoveredSlot, so at most four hits are
  /// examined per query.
  /// </summary>
  private readonly RaycastHit2D[] raycastResults = new RaycastHit2D[4];
  private readonly WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();
  /// <summary>
  /// One options object is shared by every FigureCreator.Create call. SetupFigureGroup rewrites its
  /// note spacing and parent before each group is built, so any other value set on it carries over
  /// from group to group.
  /// </summary>
  private readonly FigurizerOptions options = FigurizerOptions.GetDefaultOptions();
  private readonly List<BeatSequenceType> unlockedSequenceTypes = new List<BeatSequenceType>(10);
  /// <summary>
  /// Sequences shown on buoys this measure: the measure's own sequences followed by random extras,
  /// shuffled outside the tutorial.
  /// </summary>
  private readonly List<BeatSequence> shownSequences = new List<BeatSequence>(6);
  /// <summary>
  /// The measure's sequences in playing order; IsMeasureComplete compares canoe occupants against
  /// this list index by index.
  /// </summary>
  private readonly List<BeatSequence> measureSequences = new List<BeatSequence>(4);
  private readonly List<Buoy> buoys = new List<Buoy>(6);
  private readonly List<Vector3> buoyPositions = new List<Vector3>(6);
  /// <summary>
  /// Both pools are filled in Awake with six instances each, and the OnAddToPool overloads reset
  /// objects as they return.
  /// </summary>
  private readonly PoolManager<Buoy> buoysPool = new PoolManager<Buoy>(Instantiate);
  private readonly PoolManager<FigureGroup> figureGroupsPool = new PoolManager<FigureGroup>(Instantiate);
  /// <summary>
  /// Indexed by event count minus one, so groups of one to four events map to entries 0 to 3. The x
  /// component sets sprite scale, collider width and row spacing; e.g. a four-event group is 614.4
  /// wide.
  /// </summary>
  private readonly Vector2[] buoySizes = {
      new Vector2(256, 256) * 1.1f,
      new Vector2(512, 512),
      new Vector2(512, 512),
      new Vector2(512, 512) * 1.2f,
  };

  private readonly Color hoveredBoatSlotColor = new Color(0f, 1f, 0f, 0.7f);
  private readonly Color possibleBoatSlotColor = new Color(1f, 1f, 1f, 0.7f);
  private readonly Color switchBoatSlotColor = new Color(1f, 1f, 0f, 0.7f);
  private readonly Color impossibleBoatSlotColor = new Color(1f, 0f, 0f, 0.7f);
  private readonly Color impossibleBuoySlotColor = new Color(1f, 1f, 1f, 0.4f);
  private readonly Color cantMoveToBuoySlotColor = new Color(1f, 0f, 0f);

  /// <summary>
  /// Source of measures; LoadExercise picks a fixed song or an endless random-measure generator.
  /// </summary>
  private GameplayLastingEvents gameplayLastingEvents;

  private float bpm;

  private bool noTimeLeft;
  private bool canDragObject;
  private bool canHearSoundSequenceAgain;
  private bool isAnimatingCanoe;
  private bool isAnimatingSwitchSequences;

  /// <summary>
  /// Pointer-to-group offset taken at drag start, so the group keeps its grab point instead of
  /// snapping its pivot to the pointer.
  /// </summary>
  private Vector3 dragOffset;
  private FigureGroup draggedFigures;
  /// <summary>
  /// Where the dragged group came from; ResetDraggedFigures sends the group back here when a drop
  /// is rejected.
  /// </summary>
  private FigureSlot draggedFiguresOriginalSlot;
  private FigureSlot hoveredSlot;
  /// <summary>
  /// Highlight color of hoveredSlot before it was painted green, restored when the pointer leaves
  /// that slot.
  /// </summary>
  private Color previousHoveredSlotColor;
  private Sequence noteScaleSequence;
  private Sequence waveInAnimation;
  private Sequence waveOutAnimation;
  private Tween canoeInAnimation;
  private Tween canoeOutAnimation;
  private Coroutine gotoNextMeasureRoutine;
  private NotesSoundPlayer notesPlayer;
  /// <summary>
  /// Local positions of the figures of the first Eighth1Quarter1Eighth1 group built, in its buoy
  /// layout. Every group of that type shares them to undo the widened canoe layout.
  /// </summary>
  private Vector3[] originalLocalPositions_Eighth1Quarter1Eighth1;
  private int slotLayerMask;

  private const float delayPlaySequence = 1.5f;
  private const float canoeAnimationDuration = 2.0f;
  private const float buoyAnimationDuration = 2.0f;
  private const float noteExpelAnimationDuration = 0.3f;
  private const float scaleAnimationDuration = 0.3f;
  /// <summary>
  /// Beats waited after the measure's notes before the metronome pauses and input opens.
  /// </summary>
  private const int listenBeatsAfterShaman = 1;

  private const float noteDistanceMultiplier = 440;
  private const float noteDistanceMultiplier_Eighth1Quarter1Eighth1 = 233.19998f;

  private const int buoySortingOrder = 50;
  private const int boatSortingOrder = 0;

  private const int dragSortingOrder = 1000;

  /// <summary>
  /// Seconds per beat; e.g. at 120 bpm a beat lasts 0.5 s.
  /// </summary>
  private float BeatLength => 60 / bpm;

  /// <summary>
  /// Subscribes to game and drag events, resolves the slot layer mask, builds the reusable canoe
  /// and wave tweens and fills both pools; Start relies on all of these being ready.
  /// </summary>
  private void Awake() {
    Events.AddListener<ResetGameEvent>(OnResetGame);
    Events.AddListener<NoTimeLeftEvent>(OnNoTimeLeft);
    Events.AddListener<DragObjectBeginDrag>(OnDragObjectBeginDrag);
    Events.AddListener<DragObjectDrag>(OnDragObjectDrag);
    Events.AddListener<DragObjectEndDrag>(OnDragObjectEndDrag);

    slotLayerMask = LayerMask.GetMask("Figure Slots Detection");

    // These tweens are built once, paused and with auto-kill off, so AnimateCanoeIn/Out and
    // StopTweens can restart and rewind them every measure. The wave starts fully transparent.
    this.canoeInAnimation = this.CreateCanoeInAnimation();
    this.canoeOutAnimation = this.CreateCanoeOutAnimation();
    this.Canoe.Wave.SetAlpha(0);
    this.waveInAnimation = this.CreateWaveInAnimation();
    this.waveOutAnimation = this.CreateWaveOutAnimation();

    this.buoysPool.InitializePool(this.BuoyPrefab, 6, this.OnAddToPool);
    this.figureGroupsPool.InitializePool(this.FigureGroupPrefab, 6, this.OnAddToPool);
  }

  /// <summary>
  /// Mirrors the subscriptions in Awake so the static event bus stops calling into a destroyed
  /// controller.
  /// </summary>
  private void OnDestroy() {
    Events.RemoveListener<ResetGameEvent>(OnResetGame);
    Events.RemoveListener<NoTimeLeftEvent>(OnNoTimeLeft);
    Events.RemoveListener<DragObjectBeginDrag>(OnDragObjectBeginDrag);
    Events.RemoveListener<DragObjectDrag>(OnDragObjectDrag);
    Events.RemoveListener<DragObjectEndDrag>(OnDragObjectEndDrag);
  }

  /// <summary>
  /// Order matters here. LoadExercise calls notesPlayer.SetBpm, so the player must be initialized
  /// first. ResetGame resets gameplayLastingEvents, which only exists once LoadExercise has created
  /// it.
  /// </summary>
  private void Start() {
    this.canDragObject = true;
    this.InitFigurizerOptions();
    this.notesPlayer = NotesSoundPlayer.Initialize();
    this.LoadExercise();
    this.ResetGame();
  }

  /// <summary>
  /// Replays the current measure with the metronome. It only works once GotoNextMeasure has opened
  /// replay and while the canoe does not yet hold a complete answer.
  /// </summary>
  public void OnSoundButtonClick() {
    if (!this.IsMeasureComplete() && this.canHearSoundSequenceAgain) {
      Measure currentMeasure = this.gameplayLastingEvents.GetCurrentMeasure();

      this.MetronomeController.ResetMetronome();
      this.MetronomeController.AnimationTicTac();
      this.MetronomeController.Play();

      this.notesPlayer.StopSequence();
      this.notesPlayer.PlaySequence(currentMeasure.LastingEvents);

      // CancelInvoke drops a pause pending from an earlier press, so every press gets a full
      // measure; e.g. four beats at 120 bpm pause after 2 s. The call names PauseMetronome as a
      // string, so renaming that method breaks it.
      this.CancelInvoke();
      this.Invoke(
          "PauseMetronome", currentMeasure.TimeSignature.BeatsPerMeasure * this.BeatLength);
    }
  }

  private void PauseMetronome() {
    this.MetronomeController.Pause();
  }

  /// <summary>
  /// Fixed drawing settings for note groups. The noteDistanceMultiplier set here is only the
  /// default; SetupFigureGroup switches it per group.
  /// </summary>
  private void InitFigurizerOptions() {
    this.options.scale = 50f;
    this.options.noteDistanceMultiplier = noteDistanceMultiplier;
    this.options.distancePowerValue = 1f;
    this.options.useAnimatedNotes = true;
    this.options.useShadow = true;
    this.options.repositionRests = true;
    this.options.centerFigurePositions = true;
  }

  /// <summary>
  /// A finite exercise builds a song and hands it to the score controller; an infinite one uses
  /// random measures and sets up scoring with null. In both cases the starting BPM and beats per
  /// measure are then broadcast.
  /// </summary>
  private void LoadExercise() {
    SongLastingEvents songLastingEvents = null;
    if (!Overlord.CurrentExercise.IsInfinite()) {
      songLastingEvents = new SongLastingEvents();
      this.gameplayLastingEvents = songLastingEvents;
    }
    else {
      this.gameplayLastingEvents = new RandomMeasuresLastingEvents();
    }

    this.scoreController.Setup(songLastingEvents);
    this.bpm = this.gameplayLastingEvents.GetStartingBpm();
    this.notesPlayer.SetBpm(this.bpm);

    Events.Raise(new LoadTimeInfoEvent {
        Bpm = this.gameplayLastingEvents.GetStartingBpm(),
        BeatsPerMeasure = this.gameplayLastingEvents.GetStartingBeatsPerMeasure()
    });

    Events.Raise(new GameTypeSelectEvent { GameType = GameType.Math });
  }

  private void OnResetGame(ResetGameEvent ev) {
    this.ResetGame();
  }

  /// <summary>
  /// Stops every tween and coroutine first, so no pending callback can act on the state being
  /// rebuilt: canoe out completion, expel routines and drop checks. Then it pools all objects,
  /// clears flags and restarts the first measure with the canoe sliding in.
  /// </summary>
  private void ResetGame() {
    this.StopTweens();
    StopAllCoroutines();

    this.noteScaleSequence?.Kill();
    this.noteScaleSequence = null;

    this.ResetAndPoolObjects();
    this.draggedFigures = null;
    this.noTimeLeft = false;
    this.isAnimatingCanoe = false;
    this.isAnimatingSwitchSequences = false;
    this.canHearSoundSequenceAgain = false;

    this.gameplayLastingEvents.Reset();

    this.scoreController.ResetScores();

    this.MetronomeController.ResetMetronome();
    this.MetronomeController.ForceDifficulty(Difficulty.Normal);

    this.notesPlayer.StopSequence();

    // AnimateCanoeIn keeps dragging off until the canoe's in tween completes.
    this.AnimateCanoeIn();
    this.ResetShamanAnimation();
    this.DisableAllHighLights();

    // StopAllCoroutines already halted the routine; this clears the stale handle before a fresh
    // one starts.
    this.StopAndNullCoroutine(ref this.gotoNextMeasureRoutine);
    this.gotoNextMeasureRoutine = this.StartCoroutine(this.GotoNextMeasure());
  }

  private void ResetShamanAnimation() {
    this.Xama.Play("xama idle");
    this.Xama.GetComponent<AudioSource>().Stop();
  }

  /// <summary>
  /// In tutorial mode the tutorial ends itself; otherwise the results dialog opens with the final
  /// scores.
  /// </summary>
  private void ExerciseEnd() {
    if (Overlord.IsTutorial) {
      this.Tutorial.EndTutorial();
      return;
    }
    ExerciseFinishedDialog.Create_Math(this.scoreController);
  }

  /// <summary>
  /// Ends the round on timeout. A group in mid-drag goes back to its original slot, input and
  /// replay close, and audio and the timer stop. The end screen waits until any expel animation
  /// finishes. noTimeLeft also keeps the canoe out tween from starting another measure.
  /// </summary>
  private void OnNoTimeLeft(NoTimeLeftEvent ev) {
    this.noTimeLeft = true;
    if (this.draggedFigures != null) {
      this.ResetDraggedFigures();
    }
    this.canDragObject = false;
    this.canHearSoundSequenceAgain = false;
    this.DisableAllHighLights();
    this.scoreController.PauseTimer();
    this.MetronomeController.ResetMetronome();
    this.notesPlayer.StopSequence();
    this.StartCoroutine(this.WaitForAnimations(this.ExerciseEnd));
  }

  /// <summary>
  /// Drives one measure. If the last measure has already been played it ends the exercise.
  /// Otherwise it advances, rebuilds the buoys, plays a one-beat metronome count-in and then the
  /// measure's notes, and finally opens input. At 120 bpm in 4/4 the notes start 1.5 s after the
  /// buoys appear, and input opens 2 s after that.
  /// </summary>
  private IEnumerator GotoNextMeasure() {
    this.canHearSoundSequenceAgain = false;

    if (this.gameplayLastingEvents.IsAtLastMeasure()) {
      this.ExerciseEnd();

      yield break;
    }

    this.gameplayLastingEvents.AdvanceToNextMeasure();

    this.ResetAndPoolObjects();

    this.shownSequences.Clear();
    this.measureSequences.Clear();

    Measure measure = this.gameplayLastingEvents.GetCurrentMeasure();
    // Only measureSequences is checked by IsMeasureComplete; the extras added below appear on
    // buoys but are not part of the answer.
    BeatSequencer.CalculateSequencesFrom(measure, this.measureSequences);

    this.shownSequences.AddRange(this.measureSequences);
    this.GetExtraSequences(this.shownSequences);

    this.buoyPositions.Clear();
    // Tutorial buoys go to fixed spots in unshuffled order. Elsewhere the shuffled order decides
    // which sequences land in the top row and which in the bottom row.
    if (Overlord.IsTutorial) {
      this.GetBuoyPositionsForTutorial(this.buoyPositions);
    }
    else {
      this.shownSequences.Shuffle();
      this.GetRandomBuoyPositions(this.shownSequences, this.buoyPositions);
    }

    this.CreateBuoys(this.shownSequences, this.buoyPositions);

    this.notesPlayer.LoadSounds(measure.LastingEvents);
    this.notesPlayer.ResetSequencer(measure.TimeSignature);

    this.MetronomeController.ResetMetronome();

    // The metronome starts one beat before delayPlaySequence ends, giving a count-in; e.g. at 120
    // bpm it waits 1.0 s, starts the metronome, waits 0.5 s, then plays the notes.
    yield return new WaitForSeconds(delayPlaySequence - this.BeatLength);
    this.MetronomeController.Play();

    yield return new WaitForSeconds(this.BeatLength);

    this.notesPlayer.PlaySequence(measure.LastingEvents);

    // Input stays closed while the measure is being heard.
    this.canHearSoundSequenceAgain = false;
    this.canDragObject = false;

    yield return new WaitForSeconds(
        (measure.TimeSignature.BeatsPerMeasure - 1) * this.BeatLength);

    if (this.gameplayLastingEvents.GetCurrentMeasureIndex() == 0) {
      this.Xama.Play("xama soprar");
    }

    //"Thinking time"
    yield return new WaitForSeconds(listenBeatsAfterShaman * this.BeatLength);

    this.MetronomeController.Pause();

    // If the canoe is still sliding in, the timer is not started here.
    if (!this.isAnimatingCanoe) {
      this.scoreController.PlayTimer();
    }

    this.canHearSoundSequenceAgain = true;
    this.canDragObject = true;

    this.gotoNextMeasureRoutine = null;
  }

  /// <summary>
  /// Takes one pooled group and one pooled buoy per shown sequence and pairs sequence i with
  /// position i, so buoyPositions needs at least as many entries. Each buoy starts at three times
  /// its final local position and eases in; e.g. final (100, 50, -650) starts from (300, 150,
  /// -1950). Sorting groups are turned back on once all buoys exist.
  /// </summary>
  private void CreateBuoys(List<BeatSequence> shownSequences, List<Vector3> buoyPositions) {
    this.buoys.Clear();
    for (int i = 0; i < shownSequences.Count; i++) {
      BeatSequence seq = shownSequences[i];
      int eventsCount = seq.LastingEvents.Count;

      FigureGroup figureGroup = this.figureGroupsPool.GetFromPool(this.FigureGroupPrefab);
      figureGroup.gameObject.SetActive(true);
      this.SetupFigureGroup(figureGroup, seq);

      Buoy buoy = this.buoysPool.GetFromPool(this.BuoyPrefab);
      buoy.gameObject.SetActive(true);

      this.buoys.Add(buoy);

      this.SetupBuoy(buoy, figureGroup, buoyPositions[i], i, eventsCount);
      Vector3 finalPos = buoy.transform.localPosition;
      buoy.transform.localPosition *= 3;
      this.AnimateBuoyIn(buoy.transform, finalPos);
    }
    this.SetActiveSortingGroups(true);
  }

  private void SetupBuoy(
      Buoy buoy, FigureGroup figureGroup, Vector3 position, int index, int size) {
    buoy.transform.parent = this.BuoysParent;
    buoy.transform.localPosition = position;
    // Lower buoys get higher sorting orders and draw in front: y 309 gives -309, while y -325
    // gives 325.
    buoy.SortingGroup.sortingOrder = -(int) (position.y);

    buoy.FigureSlot.SetFigures(figureGroup);
    buoy.FigureSlot.Index = index;
    buoy.FigureSlot.Size = size;
    // The size must be 1 to 4 to index buoySizes. The collider takes that entry's width with a
    // fixed height of 256, and the sprite path appends the size, e.g. "Buoy Textures/Buoy3".
    buoy.FigureSlot.Collider.size = new Vector2(this.buoySizes[size - 1].x, 256);

    buoy.Renderer.sprite = Resources.Load<Sprite>("Buoy Textures/Buoy" + size);
    buoy.Renderer.transform.localScale = this.buoySizes[size - 1];
    // A random start point keeps the buoys from bobbing in step.
    buoy.FloatAnimation.SetNormalizedTime(Random.value);
    buoy.FloatAnimation.Play();
  }

  /// <summary>
  /// The shared options are rewritten before FigureCreator reads them. Eighth1Quarter1Eighth1 gets
  /// its own note spacing and every other type the default, and the group's FiguresParent becomes
  /// the parent of the new figures.
  /// </summary>
  private void SetupFigureGroup(FigureGroup figureGroup, BeatSequence seq) {
    figureGroup.Sequence = seq;
    if (seq.Type == BeatSequenceType.Eighth1Quarter1Eighth1) {
      this.options.noteDistanceMultiplier = noteDistanceMultiplier_Eighth1Quarter1Eighth1;
    }
    else {
      this.options.noteDistanceMultiplier = noteDistanceMultiplier;
    }
    this.options.parent = figureGroup.FiguresParent;
    FigureCreator.Create(figureGroup.Figures, seq.LastingEvents, this.options);

    // Only the first group of this type records the buoy layout that
    // CompressEighth1Quarter1Eighth1 later restores.
    if (figureGroup.Sequence.Type == BeatSequenceType.Eighth1Quarter1Eighth1) {
      this.CacheEighth1Quarter1Eighth1Positions(figureGroup);
    }

    figureGroup.ResizeDragArea(this.options.scale);
  }

  /// <summary>
  /// Appends random sequence types, drawn with repetition from the ones the player's level unlocks.
  /// Outside the tutorial GetNumExtraSequences picks how many. In the tutorial, measure index 0
  /// adds one extra and index 1 adds two.
  /// </summary>
  private void GetExtraSequences(List<BeatSequence> results) {
    var level = UserProfile.Active.Level;
    this.GetUnlockedSequences(level);
    var totalExtraSequences = 0;
    if (!Overlord.IsTutorial) {
      totalExtraSequences = this.GetNumExtraSequences();
    }
    else {
      totalExtraSequences = this.gameplayLastingEvents.GetCurrentMeasureIndex() + 1;
    }
    for (int i = 0; i < totalExtraSequences; i++) {
      int index = Random.Range(0, this.unlockedSequenceTypes.Count);
      BeatSequenceType type = this.unlockedSequenceTypes[index];

      // If the first measure is always one to describe
      // the target sequence, the the second measure should never have 2 events
      // so avoiding sequences with 2 events to not make it too hard the easier measure
      if (Overlord.IsTutorial
          && this.gameplayLastingEvents.GetCurrentMeasureIndex() == 0
          && type.GetEventCount() > 1) {
        // Undoing the increment redraws this extra until a type with at most one event comes up.
        i--;
        continue;
      }
      BeatSequence seq = new BeatSequence {
          Type = type, LastingEvents = type.GetLastingEvents()
      };
      results.Add(seq);
    }
  }

  /// <summary>
  /// Random.Range with ints excludes max. With two measure sequences, min is 1 and max is 4, so one
  /// to three extras are added; with four sequences, min is 1 and max is 2, so exactly one.
  /// </summary>
  private int GetNumExtraSequences() {
    var min = Mathf.Abs(this.measureSequences.Count - 3);
    var max = Mathf.Abs(this.measureSequences.Count - 6);
    if (min < 1) {
      min = 1;
    }
    return Random.Range(min, max);
  }

  /// <summary>
  /// Lays out two rows of buoys inside the TopArea and BottomArea rectangles, whose position and
  /// localScale give their center and size. The first half of the list, rounded down, goes on top
  /// and the rest below; e.g. five buoys split into two and three. In each row, the width left
  /// after subtracting the buoy widths is split into count+1 equal gaps. Buoys are then placed left
  /// to right, each with a random y inside its row.
  /// </summary>
  private void GetRandomBuoyPositions(List<BeatSequence> shownSequences, List<Vector3> positions) {
    Vector2 topAreaPos = this.TopArea.position;
    Vector2 topAreaSize = this.TopArea.localScale;
    Vector2 topBuoysMinBounds = topAreaPos - new Vector2(topAreaSize.x / 2, topAreaSize.y / 2);
    Vector2 topBuoysMaxBounds = topAreaPos + new Vector2(topAreaSize.x / 2, topAreaSize.y / 2);

    Vector2 bottomAreaPos = this.BottomArea.position;
    Vector2 bottomAreaSize = this.BottomArea.localScale;
    Vector2 bottomBuoysMinBounds =
        bottomAreaPos - new Vector2(bottomAreaSize.x / 2, bottomAreaSize.y / 2);
    Vector2 bottomBuoysMaxBounds =
        bottomAreaPos + new Vector2(bottomAreaSize.x / 2, bottomAreaSize.y / 2);

    int topBuoysCount = shownSequences.Count / 2;
    int bottomBuoysCount = shownSequences.Count - topBuoysCount;

    float amountWidthToSpaceInTopBuoys = topBuoysMaxBounds.x - topBuoysMinBounds.x;
    float amountWidthToSpaceInBottomBuoys = bottomBuoysMaxBounds.x - bottomBuoysMinBounds.x;

    for (int i = 0; i < topBuoysCount; i++) {
      amountWidthToSpaceInTopBuoys -=
          this.buoySizes[shownSequences[i].LastingEvents.Count - 1].x;
    }

    for (int i = topBuoysCount; i < topBuoysCount + bottomBuoysCount; i++) {
      amountWidthToSpaceInBottomBuoys -=
          this.buoySizes[shownSequences[i].LastingEvents.Count - 1].x;
    }

    // E.g. a top area 2000 wide with two 512-wide buoys leaves 976, giving gaps of about 325.3 and
    // centers at minX+581.3 and minX+1418.7.
    float horizontalBuoysSpacingTop = amountWidthToSpaceInTopBuoys / (topBuoysCount + 1);
    float horizontalBuoysSpacingBottom = amountWidthToSpaceInBottomBuoys / (bottomBuoysCount + 1);

    float nextBuoyTopPosition = topBuoysMinBounds.x;
    for (int i = 0; i < topBuoysCount; i++) {
      float width = this.buoySizes[shownSequences[i].LastingEvents.Count - 1].x / 2;

      nextBuoyTopPosition += horizontalBuoysSpacingTop + width;  // margem
      Vector3 newPos = new Vector3(
          nextBuoyTopPosition, Random.Range(topBuoysMaxBounds.y, topBuoysMinBounds.y), -650);
      positions.Add(newPos);
      nextBuoyTopPosition += width;
    }

    float nextBuoyBottomPosition = bottomBuoysMinBounds.x;
    for (int i = topBuoysCount; i < topBuoysCount + bottomBuoysCount; i++) {
      float width = this.buoySizes[shownSequences[i].LastingEvents.Count - 1].x / 2;

      nextBuoyBottomPosition += horizontalBuoysSpacingBottom + width;  // margem
      Vector3 newPos = new Vector3(
          nextBuoyBottomPosition, Random.Range(bottomBuoysMaxBounds.y,
              bottomBuoysMinBounds.y), -650);
      positions.Add(newPos);
      nextBuoyBottomPosition += width;
    }
  }

  /// <summary>
  /// Fixed layouts for the two tutorial measures: five positions for index 0 and six for index 1.
  /// Any other index adds nothing.
  /// </summary>
  private void GetBuoyPositionsForTutorial(List<Vector3> positions) {
    int currentMeasureIndex = this.gameplayLastingEvents.GetCurrentMeasureIndex();

    // tutorial measure 1
    if (currentMeasureIndex == 0) {
      positions.Add(new Vector3(-323f, 309f, -650f));
      positions.Add(new Vector3(-357f, -325f, -650f));
      positions.Add(new Vector3(521f, 307f, -650f));
      positions.Add(new Vector3(431f, -374f, -650f));
      positions.Add(new Vector3(10f, -400f, -650f));
    }

    // tutorial measure 2
    if (currentMeasureIndex == 1) {
      positions.Add(new Vector3(51.0f, 302f, -650f));
      positions.Add(new Vector3(550.0f, 317f, -650f));
      positions.Add(new Vector3(571.0f, -324f, -650f));
      positions.Add(new Vector3(36.0f, -344f, -650f));
      positions.Add(new Vector3(-400.0f, -400f, -650f));
      positions.Add(new Vector3(-360.0f, 260f, -650f));
    }
  }

  /// <summary>
  /// Dragging stays off until the in tween's completion callback turns it back on. Each wave pair
  /// and canoe pair is switched by pausing one tween and restarting the other.
  /// </summary>
  private void AnimateCanoeIn() {
    this.canDragObject = false;
    this.isAnimatingCanoe = true;

    this.waveOutAnimation.Pause();
    this.waveInAnimation.Restart();

    this.canoeOutAnimation.Pause();
    this.canoeInAnimation.Restart();
  }

  private void AnimateCanoeOut() {
    this.isAnimatingCanoe = true;

    this.waveInAnimation.Pause();
    this.waveOutAnimation.Restart();

    this.canoeInAnimation.Pause();
    this.canoeOutAnimation.Restart();

    this.canDragObject = false;
  }

  private void AnimateBuoyIn(Transform transform, Vector3 pos) {
    Tween t = transform.DOLocalMove(
                             pos, buoyAnimationDuration)
                         .SetEase(Ease.OutQuad);
    t.Restart();
    this.CacheTween(t);
  }

  /// <summary>
  /// SetRelative makes the target an offset, so the buoy ends at four times its world position:
  /// (100, 50) moves to (400, 200).
  /// </summary>
  private void AnimateBuoyOut(GameObject go) {
    Vector2 animationTarget;
    animationTarget.x = go.transform.position.x * 3;
    animationTarget.y = go.transform.position.y * 3;
    Tween t = go.transform.DOMove(
                     animationTarget, buoyAnimationDuration)
                 .SetRelative()
                 .SetEase(Ease.InQuad);
    this.CacheTween(t);
  }

  /// <summary>
  /// Puts the canoe at x 2600 and builds a paused tween to x 0. Its completion reopens dragging and
  /// clears isAnimatingCanoe.
  /// </summary>
  private Tween CreateCanoeInAnimation() {
    this.Canoe.transform.SetPositionX(2600);

    Tween canoeIn = this.Canoe.transform
        .DOMoveX(0, canoeAnimationDuration)
        .SetEase(Ease.OutQuad)
        .OnComplete(() => {
          this.canDragObject = true;
          this.isAnimatingCanoe = false;
        }).SetAutoKill(false).Pause();
    canoeIn.Rewind();
    return canoeIn;
  }

  /// <summary>
  /// Moves the canoe from x 0 to -2600. On completion, unless time ran out, the canoe slides back
  /// in when more measures remain and GotoNextMeasure restarts; on the last measure that routine
  /// calls ExerciseEnd.
  /// </summary>
  private Tween CreateCanoeOutAnimation() {
    this.Canoe.transform.SetPositionX(0);

    return this.Canoe.transform
        .DOMoveX(-2600, canoeAnimationDuration)
        .SetEase(Ease.InQuad)
        .OnComplete(() => {
          if (this.noTimeLeft) {
            return;
          }

          if (!this.gameplayLastingEvents.IsAtLastMeasure()) {
            this.AnimateCanoeIn();
          }

          this.StopAndNullCoroutine(ref this.gotoNextMeasureRoutine);
          this.gotoNextMeasureRoutine = this.StartCoroutine(this.GotoNextMeasure());
        }).SetAutoKill(false).Pause();
  }

  /// <summary>
  /// Fades the wave in over delayPlaySequence, holds briefly, then fades out over
  /// delayPlaySequence. The out version fades in within 0.25 s and holds for 1.55 s instead.
  /// </summary>
  private Sequence CreateWaveInAnimation() {
    return DOTween.Sequence()
                  .Append(this.Canoe.Wave.DOFade(1, delayPlaySequence))
                  .AppendInterval(0.29999995f)
                  .Append(this.Canoe.Wave.DOFade(0, delayPlaySequence))
                  .SetAutoKill(false).Pause();
  }

  private Sequence CreateWaveOutAnimation() {
    return DOTween.Sequence()
                  .Append(this.Canoe.Wave.DOFade(1, 0.25f))
                  .AppendInterval(1.55f)
                  .Append(this.Canoe.Wave.DOFade(0, delayPlaySequence))
                  .SetAutoKill(false).Pause();
  }

  /// <summary>
  /// Starts a drag. It finds the group above the dragged object, records its grab offset and source
  /// slot, detaches it and moves it under DragParent. A group of type Eighth1Quarter1Eighth1
  /// leaving the canoe first gets its narrower buoy layout back. Highlights then show where the
  /// group can go.
  /// </summary>
  private void OnDragObjectBeginDrag(DragObjectBeginDrag ev) {
    if (!this.canDragObject) {
      return;
    }

    // A group left from an unfinished drag goes back to its slot before the new drag starts.
    if (this.draggedFigures != null) {
      this.ResetDraggedFigures();
      this.draggedFigures = null;
      Debug.LogError("shouldn't happen");
    }

    this.draggedFigures = ev.obj.GetComponentInParent<FigureGroup>();
    this.dragOffset = this.GetPointerWorldPosition() - this.draggedFigures.transform.position;
    this.draggedFiguresOriginalSlot = this.FindSlotContainingFigures(this.draggedFigures);

    if (this.draggedFigures.Sequence.Type == BeatSequenceType.Eighth1Quarter1Eighth1 &&
        !this.draggedFiguresOriginalSlot.IsBuoy) {
      // figura sendo arrastada do bote, não da boia
      this.CompressEighth1Quarter1Eighth1(this.draggedFigures);

      // reduzir solavanco do offset quando o draggable do grupo de notas eh bem menor que a medida do mouse ate o centro das cabecas
      this.dragOffset.x = Mathf.Min(this.dragOffset.x, this.draggedFiguresOriginalSlot.Collider.size.x / 2);
    }

    this.draggedFiguresOriginalSlot.RemoveFigures();

    this.draggedFigures.transform.parent = this.DragParent;
    FigureCreator.ChangeFigureFeatures(this.draggedFigures.Figures, (obj, animatedObj) => {
      animatedObj.ToggleShadow(false);
      animatedObj.PlayDragNoteAnimation();
    });

    this.UpdateHoveredSlot();

    if (this.UseHighlights) {
      this.HighlightBoatSlots(this.draggedFigures);
      this.HighlightBuoySlots(this.draggedFigures);
    }
  }

  /// <summary>
  /// Moves the group to the pointer minus the grab offset and refreshes the hovered slot. A zero
  /// deltaTime, as when time is paused, ignores the event.
  /// </summary>
  private void OnDragObjectDrag(DragObjectDrag ev) {
    if (!this.canDragObject || this.draggedFigures == null || Time.deltaTime == 0) {
      return;
    }

    Vector3 newPos = this.GetPointerWorldPosition() - this.dragOffset;
    this.draggedFigures.transform.position = newPos;

    this.UpdateHoveredSlot();
  }

  /// <summary>
  /// Resolves a drop onto the slot under the group's note heads. A buoy accepts only a group whose
  /// event count equals its size, expelling any current occupant; a buoy of the wrong size flashes
  /// red with a fail sound and the group goes back. A canoe slot accepts any group whose span stays
  /// inside the canoe, expelling overlapping groups. With no slot hovered, the group goes back.
  /// </summary>
  private void OnDragObjectEndDrag(DragObjectEndDrag ev) {
    if (!this.canDragObject || this.draggedFigures == null || Time.deltaTime == 0) {
      return;
    }

    this.DisableAllHighLights();

    FigureCreator.ChangeFigureFeatures(this.draggedFigures.Figures, (obj, animatedObj) => {
      animatedObj.ToggleShadow(true);
      animatedObj.StopDragNoteAnimation();
    });

    if (this.hoveredSlot == null) {
      this.ResetDraggedFigures();
    }
    else if (this.hoveredSlot.IsBuoy) {
      if (this.DoFiguresFitInBuoy(this.draggedFigures, this.hoveredSlot)) {
        this.PlaceFiguresInBuoyAndExpelExistingFigures(this.draggedFigures, this.hoveredSlot);
      }
      else {
        Buoy buoy = this.FindBuoyContainingSlot(this.hoveredSlot);
        this.HighlightOccupiedBuoy(buoy);
        this.ResetDraggedFigures();
      }
    }
    else {
      if (this.CanFitInBoatIfPlacedInSlot(this.draggedFigures, this.hoveredSlot)) {
        this.PlaceFiguresInBoatAndExpelExistingFigures(this.draggedFigures, this.hoveredSlot);
      }
      else {
        this.ResetDraggedFigures();
      }
    }

    this.draggedFigures = null;

    // Once no expel animation is in flight, a complete canoe scores one correct answer, pauses the
    // timer and sends the canoe and buoys out.
    this.StartCoroutine(this.WaitForAnimations(() => {
      if (this.IsMeasureComplete()) {
        this.scoreController.AddCorrect(1);
        this.scoreController.PauseTimer();
        this.ChangeCanoe();
      }
    }));
  }

  private Buoy FindBuoyContainingSlot(FigureSlot slot) {
    return this.buoys.Find(b => b.FigureSlot == slot);
  }

  /// <summary>
  /// Buoys are searched before canoe slots; the result is null if the group is in neither.
  /// </summary>
  private FigureSlot FindSlotContainingFigures(FigureGroup figureGroup) {
    FigureSlot slot = this.buoys.Find(b => b.FigureSlot.Occupant == figureGroup)?.FigureSlot;

    if (slot == null) {
      slot = Array.Find(this.Canoe.FigureSlots, s => s.Occupant == figureGroup);
    }

    return slot;
  }

  private IEnumerator WaitForAnimations(Action callOnEnd) {
    while (this.isAnimatingSwitchSequences) {
      yield return null;
    }

    callOnEnd();
  }

  /// <summary>
  /// Checks only the group's span against the canoe length and ignores occupants. With four slots,
  /// a length-2 group fits at index 2 (2+2 = 4) but not at index 3.
  /// </summary>
  private bool CanFitInBoatIfPlacedInSlot(FigureGroup figureGroup, FigureSlot slot) {
    float lengthValue = figureGroup.Sequence.Type.GetLengthValue();
    return slot.Index + lengthValue <= this.Canoe.FigureSlots.Length;
  }

  /// <summary>
  /// Clears every canoe slot the new group will cover, plus an earlier group that reaches into the
  /// target slot, then places the group. A fractional length covers one more slot: length 1.5 at
  /// index 1 clears slots 1 and 2. If anything was expelled, the placed group pulses.
  /// </summary>
  private void PlaceFiguresInBoatAndExpelExistingFigures(FigureGroup figureGroup, FigureSlot slot) {
    bool expelledFiguresFromAtLeastOneSlot = false;

    float lengthValue = figureGroup.Sequence.Type.GetLengthValue();

    for (int i = slot.Index; i < slot.Index + lengthValue; i++) {
      FigureSlot boatSlot = this.Canoe.FigureSlots[i];
      expelledFiguresFromAtLeastOneSlot |= this.TryExpelFiguresFromSlot(boatSlot);
    }

    FigureSlot extraSlotOccupiedByFigures = this.FindExtraSlotOccupiedByFigures(slot);
    expelledFiguresFromAtLeastOneSlot |= this.TryExpelFiguresFromSlot(extraSlotOccupiedByFigures);

    if (expelledFiguresFromAtLeastOneSlot) {
      this.AnimateFiguresScale(figureGroup);
    }

    this.PlaceFiguresInBoat(figureGroup, slot);
  }

  private void PlaceFiguresInBuoyAndExpelExistingFigures(FigureGroup figureGroup, FigureSlot slot) {
    if (this.TryExpelFiguresFromSlot(slot)) {
      this.AnimateFiguresScale(figureGroup);
    }

    this.PlaceFiguresInBuoy(figureGroup, slot);
  }

  /// <summary>
  /// Returns true when the slot held a group and an expel routine was started. StartCoroutine runs
  /// the routine up to its first yield at once, so when a matching buoy exists the group has
  /// already left the slot before the caller places the new one.
  /// </summary>
  private bool TryExpelFiguresFromSlot(FigureSlot slot) {
    if (slot == null || slot.Occupant == null) {
      return false;
    }

    this.StartCoroutine(this.ExpelFiguresFromSlot(slot));
    return true;
  }

  /// <summary>
  /// Sends the group to the first buoy that is empty and whose size equals its event count; if none
  /// qualifies, nothing moves. While the group flies, dragging is off and
  /// isAnimatingSwitchSequences holds WaitForAnimations callers. Dragging reopens only if time has
  /// not run out.
  /// </summary>
  private IEnumerator ExpelFiguresFromSlot(FigureSlot slot) {
    if (slot.Occupant == null) {
      yield break;
    }

    foreach (Buoy buoy in this.buoys) {
      if (this.CanPlaceSequenceInBuoy(slot.Occupant, buoy.FigureSlot)) {
        this.canDragObject = false;
        this.isAnimatingSwitchSequences = true;

        FigureGroup figureGroup = slot.RemoveFigures();

        if (figureGroup.Sequence.Type == BeatSequenceType.Eighth1Quarter1Eighth1 &&
            !slot.IsBuoy) {
          this.CompressEighth1Quarter1Eighth1(figureGroup);
        }

        // The buoy slot gets the group before the move, and PlaceFiguresInBuoy sets it again once
        // the tween has ended.
        buoy.FigureSlot.SetFiguresWithoutParenting(figureGroup);
        yield return this.AnimateExpelToSlot(figureGroup, buoy.FigureSlot);
        this.PlaceFiguresInBuoy(figureGroup, buoy.FigureSlot);

        if (!this.noTimeLeft) {
          this.canDragObject = true;
        }

        this.isAnimatingSwitchSequences = false;
        break;
      }
    }
  }

  private IEnumerator AnimateExpelToSlot(FigureGroup figureGroup, FigureSlot slot) {
    Transform groupTransform = figureGroup.transform;
    Vector3 finalPos = slot.transform.position;
    Tween moveTween = groupTransform.DOMove(finalPos, noteExpelAnimationDuration).SetEase(Ease.Linear);
    this.CacheTween(moveTween);

    yield return moveTween.WaitForCompletion();
  }

  /// <summary>
  /// Restores the old slot's color, then runs a point query, a zero-direction raycast, at the
  /// center of the note heads against the slot layer. If several slots are hit, the last one in the
  /// results wins; its current color is saved before it is painted green.
  /// </summary>
  private void UpdateHoveredSlot() {
    if (this.hoveredSlot != null) {
      this.hoveredSlot.Highlight.color = this.previousHoveredSlotColor;
    }

    // raycast from center of heads
    int hits = Physics2D.RaycastNonAlloc(this.draggedFigures.GetCenterOfHeads(),
        Vector2.zero, this.raycastResults,
        1000f, this.slotLayerMask);

    this.hoveredSlot = null;
    for (int i = 0; i < hits; i++) {
      FigureSlot slot = this.raycastResults[i].transform.GetComponentInParent<FigureSlot>();
      if (slot != null) {
        this.hoveredSlot = slot;
      }
    }

    // highlight new slot
    if (this.hoveredSlot != null) {
      this.previousHoveredSlotColor = this.hoveredSlot.Highlight.color;
      this.hoveredSlot.Highlight.color = Color.green;
    }
  }

  /// <summary>
  /// Sends the dragged group back to its source slot; going back to a canoe slot also restores the
  /// widened Eighth1Quarter1Eighth1 layout.
  /// </summary>
  private void ResetDraggedFigures() {
    if (this.draggedFiguresOriginalSlot.IsBuoy) {
      this.PlaceFiguresInBuoy(this.draggedFigures, this.draggedFiguresOriginalSlot);
    }
    else {
      this.PlaceFiguresInBoat(this.draggedFigures, this.draggedFiguresOriginalSlot);
    }
  }

  private bool CanPlaceSequenceInBuoy(FigureGroup figureGroup, FigureSlot slot) {
    return slot.Occupant == null && this.DoFiguresFitInBuoy(figureGroup, slot);
  }

  /// <summary>
  /// Size is the event count a buoy was created for, so only an equal-length group fits.
  /// </summary>
  private bool DoFiguresFitInBuoy(FigureGroup figureGroup, FigureSlot slot) {
    return slot.Size == figureGroup.Sequence.LastingEvents.Count;
  }

  private bool CanPlaceFiguresInBoatSlot(FigureGroup figureGroup, FigureSlot slot) {
    return slot.Occupant == null && this.DoFiguresFitInBoatSlot(figureGroup, slot);
  }

  /// <summary>
  /// The group fits when its length does not exceed the run of free slots starting here and no
  /// earlier group reaches into this slot.
  /// </summary>
  private bool DoFiguresFitInBoatSlot(FigureGroup figureGroup, FigureSlot slot) {
    if (figureGroup.Sequence.Type.GetLengthValue() > this.GetNumberFreeSlotsForward(slot)) {
      return false;
    }

    return this.FindExtraSlotOccupiedByFigures(slot) == null;
  }

  /// <summary>
  /// Looks back to the nearest occupied slot before this one and returns it if its group reaches
  /// into this slot. E.g. a length-2 group at index 1 spans to 3: for slot 2, 1+2-ε &gt; 2, so slot
  /// 1 is returned; for slot 3, 3-ε ≤ 3, so the result is null. Only that nearest occupied slot is
  /// considered.
  /// </summary>
  private FigureSlot FindExtraSlotOccupiedByFigures(FigureSlot slot) {
    for (int i = slot.Index - 1; i >= 0; i--) {
      FigureSlot candidate = this.Canoe.FigureSlots[i];
      if (candidate.Occupant != null) {
        float candidateLength = candidate.Occupant.Sequence.Type.GetLengthValue();
        if (candidate.Index + candidateLength - Mathf.Epsilon <= slot.Index) {
          return null;
        }

        return candidate;
      }
    }

    return null;
  }

  /// <summary>
  /// Counts this slot whether or not it is occupied, plus the empty slots after it up to the next
  /// occupied one or the canoe's end. E.g. with four slots and an occupant at index 2, starting at
  /// 0 gives 2.
  /// </summary>
  private int GetNumberFreeSlotsForward(FigureSlot slot) {
    int freeSlots = 0;
    for (int i = slot.Index; i < this.Canoe.FigureSlots.Length; i++) {
      if (this.Canoe.FigureSlots[i].Occupant != null && i != slot.Index) {
        return freeSlots;
      }

      freeSlots++;
    }

    return freeSlots;
  }

  private void PlaceFiguresInBuoy(FigureGroup figureGroup, FigureSlot slot) {
    slot.SetFigures(figureGroup);
  }

  private void PlaceFiguresInBoat(FigureGroup figureGroup, FigureSlot slot) {
    slot.SetFigures(figureGroup);
    if (figureGroup.Sequence.Type == BeatSequenceType.Eighth1Quarter1Eighth1) {
      this.ExpandEighth1Quarter1Eighth1(figureGroup);
    }
  }

  /// <summary>
  /// Only the first call records positions; later groups reuse them.
  /// </summary>
  private void CacheEighth1Quarter1Eighth1Positions(FigureGroup figureGroup) {
    if (this.originalLocalPositions_Eighth1Quarter1Eighth1 == null) {
      this.originalLocalPositions_Eighth1Quarter1Eighth1 = new Vector3[figureGroup.Figures.Count];
      for (int i = 0; i < figureGroup.Figures.Count; i++) {
        this.originalLocalPositions_Eighth1Quarter1Eighth1[i] = figureGroup.Figures[i].transform.localPosition;
      }
    }
  }

  /// <summary>
  /// Restores the cached buoy layout figure by figure, so the group needs as many figures as the
  /// cache.
  /// </summary>
  private void CompressEighth1Quarter1Eighth1(FigureGroup figureGroup) {
    for (int i = 0; i < figureGroup.Figures.Count; i++) {
      figureGroup.Figures[i].transform.localPosition =
          this.originalLocalPositions_Eighth1Quarter1Eighth1[i];
    }

    // instead of relying on the computation of the child object position
    // in FigureSlot.FigureSlot, since we don't run Canoe.TransformFigureSlots()
    // when animating/resetting the notes, we resize the area manually based
    // on the figure positions we just reset
    figureGroup.ResizeDragArea(this.options.scale);
  }

  /// <summary>
  /// Doubles the horizontal distance of figures 1 and 2 from figure 0; e.g. x 0, 100 and 150 become
  /// 0, 200 and 300.
  /// </summary>
  private void ExpandEighth1Quarter1Eighth1(FigureGroup figureGroup) {
    MultiplyDistanceX(figureGroup.Figures[1].transform, figureGroup.Figures[0].transform, 2);
    MultiplyDistanceX(figureGroup.Figures[2].transform, figureGroup.Figures[0].transform, 2);

    // instead of relying on the computation of the child object position
    // in FigureSlot.FigureSlot, since we don't run Canoe.TransformFigureSlots()
    // when animating/resetting the notes, we resize the area manually based
    // on the figure positions we just reset
    figureGroup.ResizeDragArea(this.options.scale);
  }

  /// <summary>
  /// The result takes origin's y and z, and only x keeps the scaled offset: with origin x 10,
  /// transform x 60 and multiplier 2, x becomes 110.
  /// </summary>
  private static void MultiplyDistanceX(Transform transform, Transform origin, float multiplier) {
    float distanceToOriginX = transform.localPosition.x - origin.localPosition.x;

    Vector3 newLocalPosition = origin.localPosition;
    newLocalPosition.x += distanceToOriginX * multiplier;
    transform.localPosition = newLocalPosition;
  }

  /// <summary>
  /// Walks the canoe slots in order. Each occupant must match the measureSequences entry at the
  /// same occupied position, both by type and by the type of its first event. An occupant whose
  /// length rounds to n lets the next n-1 empty slots pass as covered, and any other empty slot
  /// means the measure is incomplete. E.g. a length-2 group followed by one empty slot passes, but
  /// a second empty slot fails.
  /// </summary>
  private bool IsMeasureComplete() {
    int forwardFreeSlots = 0;
    int occupiedSlots = 0;
    foreach (FigureSlot slot in this.Canoe.FigureSlots) {
      if (slot.Occupant == null) {
        if (forwardFreeSlots == 0) {
          return false;
        }

        forwardFreeSlots--;
      }
      else {
        if (slot.Occupant.Sequence.Type != this.measureSequences[occupiedSlots].Type
            || slot.Occupant.Sequence.LastingEvents[0].Type !=
            this.measureSequences[occupiedSlots].LastingEvents[0].Type) {
          return false;
        }

        forwardFreeSlots = (int) Mathf.Round(slot.Occupant.Sequence.Type.GetLengthValue()) - 1;
        occupiedSlots++;
      }
    }

    return true;
  }

  private void ChangeCanoe() {
    this.AnimateCanoeOut();
    for (int i = 0; i < this.buoys.Count; i++) {
      this.AnimateBuoyOut(this.buoys[i].gameObject);
    }
  }

  /// <summary>
  /// Pulses each figure to 1.3 times its scale and back, taking 0.3 s each way. A running pulse is
  /// completed first, so the scales read here are resting values rather than mid-pulse ones.
  /// </summary>
  private void AnimateFiguresScale(FigureGroup figureGroup) {
    if (this.noteScaleSequence != null) {
      this.noteScaleSequence.Complete(true);
      this.noteScaleSequence.Kill();
    }

    this.noteScaleSequence = DOTween.Sequence();

    for (int i = 0; i < figureGroup.Figures.Count; i++) {
      Transform figure = figureGroup.Figures[i].transform;
      Vector3 origScale = figure.localScale;
      Vector3 newScale = origScale * 1.3f;
      this.noteScaleSequence.Insert(0, figure.DOScale(newScale, scaleAnimationDuration)
                                             .SetEase(Ease.OutQuint));
      this.noteScaleSequence.Insert(scaleAnimationDuration,
          figure.DOScale(origScale, scaleAnimationDuration));
    }

    LastingEventObject lastEvent = figureGroup.Figures.Last();
    Transform lastNote = lastEvent.transform;

    // During the pulse the beam is moved under the group so it does not scale with the last note.
    // It is nudged up 35 and back, then returned to the last note at the end.
    Transform union = (lastEvent as NoteObject)?.UnionParent?.transform;

    // the assumption here is that the last figure is also the
    // note that has the union/beam
    if (union != null) {
      union.SetParent(figureGroup.transform);

      this.noteScaleSequence.Insert(0, union.DOLocalMoveY(35, scaleAnimationDuration)
                                            .SetRelative()
                                            .SetEase(Ease.OutQuint));
      this.noteScaleSequence.Insert(scaleAnimationDuration,
          union.DOLocalMoveY(-35, scaleAnimationDuration)
               .SetRelative());

      this.noteScaleSequence.AppendCallback(() => {
        union.SetParent(lastNote);
      });
    }

    this.noteScaleSequence.OnComplete(() => {
      this.noteScaleSequence = null;
    });
  }

  /// <summary>
  /// In the tutorial, the pointer transform's world position is divided component-wise by its lossy
  /// scale and its z is zeroed. Otherwise the first touch, or the mouse when there is no touch, is
  /// converted through the camera.
  /// </summary>
  private Vector3 GetPointerWorldPosition() {
    
    if (Overlord.IsTutorial) {
      Vector3 position = this.Tutorial.Pointer.position;
      Vector3 scale = this.Tutorial.Pointer.lossyScale;

      Vector3 newPosition = Divide(position, scale);
      newPosition.z = 0;

      return newPosition;
    }
    else {
      if (Input.touchCount > 0) {
        return this.Camera.ScreenToWorldPoint(Input.GetTouch(0).position);
      }
      return this.Camera.ScreenToWorldPoint(Input.mousePosition);
    }
  }

  private static Vector3 Divide(Vector3 a, Vector3 b) {
    return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
  }

  /// <summary>
  /// Unlocks are cumulative: level 1 gives two types and each later level adds one or two, reaching
  /// ten at level 8. Below level 1 the list stays empty.
  /// </summary>
  private void GetUnlockedSequences(int level) {
    this.unlockedSequenceTypes.Clear();

    if (level >= 1) {
      this.unlockedSequenceTypes.Add(BeatSequenceType.Quarter1);
      this.unlockedSequenceTypes.Add(BeatSequenceType.Half1);
    }

    if (level >= 2) {
      this.unlockedSequenceTypes.Add(BeatSequenceType.Eighth2);
    }

    if (level >= 3) {
      this.unlockedSequenceTypes.Add(BeatSequenceType.Sixteenth4);
    }

    if (level >= 4) {
      this.unlockedSequenceTypes.Add(BeatSequenceType.Eighth1Sixteenth2);
      this.unlockedSequenceTypes.Add(BeatSequenceType.Sixteenth2Eighth1);
    }

    if (level >= 5) {
      this.unlockedSequenceTypes.Add(BeatSequenceType.TripletEighth3);
    }

    if (level >= 6) {
      this.unlockedSequenceTypes.Add(BeatSequenceType.Whole1);
    }

    if (level >= 7) {
      this.unlockedSequenceTypes.Add(BeatSequenceType.Eighth1Quarter1Eighth1);
    }

    if (level >= 8) {
      this.unlockedSequenceTypes.Add(BeatSequenceType.Eighth1);
    }
  }

  private void HighlightBoatSlots(FigureGroup figureGroup) {
    foreach (FigureSlot slot in this.Canoe.FigureSlots) {
      this.HighlightBoatSlot(figureGroup, slot);
    }
  }

  /// <summary>
  /// Empty slots where the group fits show white, and slots within canoe bounds where a drop would
  /// expel figures show yellow. Every other slot keeps its current highlight state.
  /// </summary>
  private void HighlightBoatSlot(FigureGroup figureGroup, FigureSlot slot) {
    if (this.CanPlaceFiguresInBoatSlot(figureGroup, slot)) {
      slot.Highlight.color = this.possibleBoatSlotColor;
      slot.Highlight.enabled = true;
    }
    else if (this.CanFitInBoatIfPlacedInSlot(figureGroup, slot)) {
      slot.Highlight.color = this.switchBoatSlotColor;
      slot.Highlight.enabled = true;
    }
  }

  private void DisableBoatHighlights() {
    foreach (FigureSlot slot in this.Canoe.FigureSlots) {
      slot.Highlight.enabled = false;
    }
  }

  private void HighlightBuoySlots(FigureGroup figureGroup) {
    foreach (Buoy buoy in this.buoys) {
      this.HighlightBuoySlot(figureGroup, buoy);
    }
  }

  /// <summary>
  /// Buoys of the wrong size are dimmed to 40% alpha until DisableBuoyHighlights restores white.
  /// </summary>
  private void HighlightBuoySlot(FigureGroup figureGroup, Buoy buoy) {
    if (!this.DoFiguresFitInBuoy(figureGroup, buoy.FigureSlot)) {
      buoy.Renderer.color = this.impossibleBuoySlotColor;
    }
  }

  /// <summary>
  /// Flashes the buoy red for 0.1 s and back to white over 0.2 s.
  /// </summary>
  private void HighlightOccupiedBuoy(Buoy buoy) {
    Tween t = DOTween.Sequence()
                     .Append(buoy.Renderer.DOColor(this.cantMoveToBuoySlotColor, 0.1f))
                     .Append(buoy.Renderer.DOColor(Color.white, 0.2f));

    this.CacheTween(t);
    this.PlayMoveToWrongSlotSound();
  }

  private void DisableBuoyHighlights() {
    foreach (Buoy buoy in this.buoys) {
      buoy.Renderer.color = Color.white;
    }
  }

  private void DisableAllHighLights() {
    if (this.UseHighlights) {
      this.DisableBoatHighlights();
      this.DisableBuoyHighlights();
    }
  }

  private void PlayMoveToWrongSlotSound() {
    // The int overload of Random.Range excludes 6, so one of five clips is picked, e.g. "Note
    // Voices/100 bpm/Fail_v3_1".
    SoundsPlayer.PlaySound(
        Resources.Load<AudioClip>("Note Voices/100 bpm/Fail_v" + Random.Range(1, 6) + "_1"));
  }

  /// <summary>
  /// Disables sorting groups first. Then every group held by a buoy or a canoe slot goes back to
  /// the group pool, and every buoy goes back to the buoy pool; CreateBuoys refills the buoys list.
  /// </summary>
  private void ResetAndPoolObjects() {
    this.SetActiveSortingGroups(false);

    foreach (Buoy buoy in this.buoys) {
      if (buoy.FigureSlot.Occupant != null) {
        this.figureGroupsPool.AddToPool(buoy.FigureSlot.Occupant, this.OnAddToPool);
        buoy.FigureSlot.RemoveFigures();
      }

      this.buoysPool.AddToPool(buoy, this.OnAddToPool);
    }

    foreach (FigureSlot slot in this.Canoe.FigureSlots) {
      if (slot.Occupant != null) {
        this.figureGroupsPool.AddToPool(slot.Occupant, this.OnAddToPool);
        slot.RemoveFigures();
      }
    }
  }

  /// <summary>
  /// The prefab's local transforms are copied back onto the whole buoy tree, so tween and animation
  /// offsets do not carry into the next use.
  /// </summary>
  private void OnAddToPool(Buoy buoy) {
    buoy.gameObject.SetActive(false);
    buoy.FloatAnimation.Stop();
    buoy.transform.SetParent(this.PoolParent);

    //reset buoy transform because of the animation
    TransformUtils.CopyRecursively(buoy.transform, this.BuoyPrefab.transform,
        TransformUtils.CopyTransformLocal);
  }

  /// <summary>
  /// Figures are destroyed rather than kept; SetupFigureGroup builds new ones when the group is
  /// reused.
  /// </summary>
  private void OnAddToPool(FigureGroup figureGroup) {
    figureGroup.gameObject.SetActive(false);
    figureGroup.Sequence = null;
    FigureCreator.DestroyAll(figureGroup.Figures);
    figureGroup.Figures.Clear();
    figureGroup.transform.SetParent(this.PoolParent);
  }

  /// <summary>
  /// The OnKill callback removes the tween from the set whenever DOTween kills it.
  /// </summary>
  private void CacheTween(Tween tween) {
    this.tweens.Add(tween);
    tween.OnKill(() => {
      this.tweens.Remove(tween);
    });
  }

  /// <summary>
  /// Rewinds the four reusable canoe and wave tweens, then kills the tracked ones. Each OnKill
  /// callback is cleared first, because it would remove its tween from the set while the foreach is
  /// iterating it.
  /// </summary>
  private void StopTweens() {
    this.waveOutAnimation.Rewind();
    this.waveInAnimation.Rewind();
    this.canoeOutAnimation.Rewind();
    this.canoeInAnimation.Rewind();

    foreach (Tween tween in this.tweens) {
      tween.OnKill(null);
      tween.Kill();
    }
    this.tweens.Clear();
  }

  /// <summary>
  /// Turns all sorting groups used for drawing and dragging on or off together.
  /// </summary>
  private void SetActiveSortingGroups(bool active) {
    this.Canoe.SortingGroup.enabled = active;
    foreach (FigureSlot slot in this.Canoe.FigureSlots) {
      slot.SortingGroup.enabled = active;
    }

    foreach (Buoy buoy in this.buoys) {
      buoy.SortingGroup.enabled = active;
      buoy.FigureSlot.SortingGroup.enabled = active;
    }

    this.DragParentSortingGroup.enabled = active;
  }
}
