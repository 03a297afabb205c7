/*
 * Drives the on-screen metronome. It takes bpm and beats per measure from LoadTimeInfoEvent,
 * derives its own bpm from the player's difficulty, and runs the animator at bpm / 60 when
 * playing. Difficulty changes from the speed buttons are saved to the user profile and update the
 * label, head sprite and buttons. A warning shows when the difficulty differs from the one at load
 * or at the last pause. Pause stores the animator speed and Restore uses it to decide whether play
 * resumes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class LoadTimeInfoEvent
{
    public float Bpm;
    public int BeatsPerMeasure;
}

public class MetronomeController : MonoBehaviour
{
    [Header("Metronome")]
    [SerializeField] private Image MetronomeHead;
    [SerializeField] private Sprite[] MetronomeHeadSprites;
    [SerializeField] private GameObject MetronomeStick;
    [SerializeField] private GameObject MetronomeWarning;
    [SerializeField] private Animator MetronomeAnimator;

    [Header("Speed / Difficulty")]
    [SerializeField] private TextMeshProUGUI speedLabel;
    [SerializeField] private Transform SpeedButtonsParent;
    [SerializeField] private Button speedUpButton;
    [SerializeField] private Button speedDownButton;

    [Header("Other")]
    [SerializeField] private GameObject Background;

    /// <summary>
    /// Counts beats within the measure; 0 selects the tac sound.
    /// </summary>
    private int ticTacCounter;
    private int beatsPerMeasure;

    private float bpm;
    private float songOriginalBpm;

    private float restorableSpeed;

    private Difficulty currentDifficulty;
    private Difficulty originalDifficulty;

    private AudioClip ticSound;
    private AudioClip tacSound;

    private void Awake()
    {
        Events.AddListener<LoadTimeInfoEvent>(onSongLoad);
        Events.AddListener<PauseGameEvent>(onGamePause);
        Events.AddListener<SetActiveObjectsEvent>(onDisplayObjects);
        Events.AddListener<ResetMetronomeDifficultyEvent>(onResetMetronomeDifficulty);

        Language.OnLanguageChanged += OnLanguageChanged;
    }

    private void OnDestroy()
    {
        Events.RemoveListener<LoadTimeInfoEvent>(onSongLoad);
        Events.RemoveListener<PauseGameEvent>(onGamePause);
        Events.RemoveListener<SetActiveObjectsEvent>(onDisplayObjects);
        Events.RemoveListener<ResetMetronomeDifficultyEvent>(onResetMetronomeDifficulty);

        Language.OnLanguageChanged -= OnLanguageChanged;
    }

    private void Start()
    {
        ticSound = Resources.Load<AudioClip>("Metronome/Sounds/Metronome Tic");
        tacSound = Resources.Load<AudioClip>("Metronome/Sounds/Metronome Tac");

        Pause();
    }

    public void AnimationTicTac()
    {
        // Plays tac on beat 0 and tic otherwise, then wraps the counter modulo beatsPerMeasure:
        // with 4 beats the pattern is tac, tic, tic, tic. beatsPerMeasure is the modulus, so a
        // LoadTimeInfoEvent has to set it first.
        SoundsPlayer.PlaySound((ticTacCounter == 0) ? tacSound : ticSound, UserProfile.Active.MetronomeVolume);
        ticTacCounter = ++ticTacCounter % beatsPerMeasure;
    }

    /// <summary>
    /// Sets the difficulty without saving it to the profile and without touching the warning or
    /// originalDifficulty.
    /// </summary>
    public void ForceDifficulty(Difficulty difficulty)
    {
        SetDifficulty(difficulty, true);
    }

    public void Play()
    {
        // The speed is beats per second: 90 bpm gives 1.5.
        MetronomeAnimator.speed = bpm / 60;
    }

    public void Pause()
    {
        // Stores the current animator speed, so Restore knows whether it was playing; calling
        // Pause twice stores 0.
        restorableSpeed = MetronomeAnimator.speed;
        MetronomeAnimator.speed = 0;
    }

    public void MoveInTime(float deltaTime)
    {
        MetronomeAnimator.Update(deltaTime);
    }

    public void Restore()
    {
        // A metronome that was playing plays on at the bpm of the difficulty picked since.
        MetronomeAnimator.speed = restorableSpeed > 0 ? bpm / 60 : 0;
    }

    public void ResetMetronome()
    {
        ticTacCounter = 0;

        // Replays the current state from normalized time 0 on layer 0, then pauses, leaving the
        // metronome at its start.
        MetronomeAnimator.Play(MetronomeAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, 0.0f);
        Pause();
    }

    private void onResetMetronomeDifficulty(ResetMetronomeDifficultyEvent ev)
    {
        originalDifficulty = UserProfile.Active.Difficulty;
        SetDifficulty(UserProfile.Active.Difficulty, true);
    }

    private void onSongLoad(LoadTimeInfoEvent ev)
    {
        songOriginalBpm = ev.Bpm;
        beatsPerMeasure = ev.BeatsPerMeasure;

        // The difficulty at load becomes the warning's reference, so the SetDifficulty below hides
        // the warning.
        originalDifficulty = UserProfile.Active.Difficulty;

        SetDifficulty(UserProfile.Active.Difficulty, false);
    }

    public void DifficultyUp()
    {
        // Steps the enum by one and saves it. Hard and Easy are the bounds, matching the buttons
        // UpdateButtons disables.
        if (currentDifficulty != Difficulty.Hard)
        {
            currentDifficulty++;
            SaveAndSetDifficulty(currentDifficulty);
        }
    }

    public void DifficultyDown()
    {
        if (currentDifficulty != Difficulty.Easy)
        {
            currentDifficulty--;
            SaveAndSetDifficulty(currentDifficulty);
        }
    }

    private void SaveAndSetDifficulty(Difficulty difficulty)
    {
        UserProfile.Active.Difficulty = difficulty;
        UserProfile.Active.Save();

        SetDifficulty(difficulty);
    }

    private void SetDifficulty(Difficulty difficulty, bool ignoreWarning = false)
    {
        currentDifficulty = difficulty;
        // AdjustBpm always starts from the song's original bpm, so each difficulty change
        // recomputes the tempo from it rather than from the last value.
        bpm = difficulty.AdjustBpm(songOriginalBpm);

        UpdateLabel(difficulty);
        UpdateSprites(difficulty);
        UpdateButtons(difficulty);

        if (!ignoreWarning)
            UpdateMetronomeWarning(difficulty);
    }

    private void UpdateLabel(Difficulty difficulty)
    {
        speedLabel.text = Language.Get("difficulty-" + difficulty);
    }

    private void UpdateSprites(Difficulty difficulty)
    {
        // The difficulty's integer value indexes both the sprite and the height: with 3 sprites,
        // index 0 moves the head to y 400 and index 2 to y 200. DOKill stops any move still
        // running before the new one starts.
        MetronomeHead.sprite = MetronomeHeadSprites[(int) difficulty];

        MetronomeHead.transform.DOKill();
        var metronomeSpriteIndex = MetronomeHeadSprites.Length - 1 - (int) difficulty;
        MetronomeHead.transform.DOLocalMoveY(200 + 100 * metronomeSpriteIndex, 0.2f);
    }

    private void UpdateButtons(Difficulty difficulty)
    {
        speedUpButton.interactable = difficulty != Difficulty.Hard;
        // Disabled buttons are drawn at 60% alpha.
        speedUpButton.targetGraphic.SetAlpha((speedUpButton.interactable) ? 1.0f : 0.6f);

        speedDownButton.interactable = difficulty != Difficulty.Easy;
        speedDownButton.targetGraphic.SetAlpha((speedDownButton.interactable) ? 1.0f : 0.6f);
    }

    private void UpdateMetronomeWarning(Difficulty difficulty)
    {
        // Shows the warning while the difficulty differs from originalDifficulty and hides it once
        // it is set back.
        if (originalDifficulty != difficulty)
            PopInGameObject.Pop(MetronomeWarning, 0.15f);
        else
            PopInGameObject.UnPop(MetronomeWarning, 0.15f, true);
    }

    private void onGamePause(PauseGameEvent ev)
    {
        if (ev.paused)
        {
            PopInGameObject.Pop(SpeedButtonsParent.gameObject, 0.15f);
            Background.SetActive(true);

            // Takes the saved difficulty at each pause, so the warning reflects changes made
            // during this pause.
            originalDifficulty = UserProfile.Active.Difficulty;

            Pause();
        }
        else
        {
            PopInGameObject.UnPop(SpeedButtonsParent.gameObject, 0.15f, true);
            PopInGameObject.UnPop(MetronomeWarning, 0.15f, true);
            Background.SetActive(false);

            Restore();
        }
    }

    private void onDisplayObjects(SetActiveObjectsEvent ev)
    {
        // Calls SetActive only when the state changes.
        if (gameObject.activeSelf != ev.Active)
            gameObject.SetActive(ev.Active);
    }

    private void OnLanguageChanged()
    {
        UpdateLabel(currentDifficulty);
    }
}
