/*
 * Plays voice clips for notes, rests and fails, chosen by beat length and tempo. Consecutive notes
 * of one length form a group that shares a randomly chosen voice variation and steps through
 * numbered clips. A BeatSequencer, which ResetSequencer must create before any note is played, can
 * end a group early. PlaySequence times a list of notes in a coroutine that pauses while the game
 * is paused. Every clip is played through SoundsPlayer under one id, so StopSequence can silence
 * them all at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RLToolkit.Audio;

public class NotesSoundPlayer : MonoBehaviour
{
    private const string baseResourcesPath = "Note Voices";

    private float bpm;
    private string voicesFolder;
    private bool isPlaying;
    
    /// <summary>
    /// Position of the next note within its group, used as the clip number.
    /// </summary>
    private float sequenceCounter;
    /// <summary>
    /// Zero-based voice variation shared by every note of the current group.
    /// </summary>
    private int currentVariation;
    private VariationsInfo sequenceInfo;
    private IEnumerator playingSequence;

    public bool ForceActiveRestSounds { private get; set; }

    private const string SoundsId = "note";
    
    #region Beat Sounds
    /// <summary>
    /// Each length has its own instance, so reference comparison in AdvanceNote tells lengths
    /// apart. The None entry supplies the five fail-sound variations.
    /// </summary>
    private static readonly Dictionary<BeatLengthType, VariationsInfo> soundVariationsInfos = new Dictionary<BeatLengthType, VariationsInfo>
    {
        { BeatLengthType.Whole, new VariationsInfo(2, 1) },
        { BeatLengthType.Half, new VariationsInfo(2, 1) },
        { BeatLengthType.Quarter, new VariationsInfo(2, 1) },
        { BeatLengthType.Eighth, new VariationsInfo(2, 2) },
        { BeatLengthType.TripletEighth, new VariationsInfo(2, 3) },
        { BeatLengthType.Sixteenth, new VariationsInfo(2, 4) },
        { BeatLengthType.None, new VariationsInfo(5, 1) },
    };

    #endregion

    #region Beat Analysis
    private BeatSequencer beatSequencer;
    #endregion

    #region Initialization
    /// <summary>
    /// Each call creates a new GameObject carrying a fresh player.
    /// </summary>
    public static NotesSoundPlayer Initialize()
    {
        var go = new GameObject("Note Voices Player");
        return go.AddComponent<NotesSoundPlayer>();
    }

    private void Awake()
    {
        Events.AddListener<PauseGameEvent>(onGamePause);
    }

    private void OnDestroy()
    {
        Events.RemoveListener<PauseGameEvent>(onGamePause);
    }
    #endregion Initialization

    private void onGamePause(PauseGameEvent ev)
    {
        // Only the countdown in playSequence reads this flag, so pausing freezes timing without
        // stopping sounds already playing.
        isPlaying = !ev.paused;
    }

    #region Player Methods

    public void SetBpm(float bpm)
    {
        this.bpm = bpm;
        // temporary :(
        var classRoundedBpm = (int)Mathf.Round(bpm / 20) * 20;

        voicesFolder = "Note Voices/" + classRoundedBpm + " bpm";
    }

    public void LoadSounds(List<LastingEvent> lastingEvents, bool loadFailSounds = true)
    {
        // SoundsPlayer is loading in _LAST_ time, so currently just loading all of the sounds at
        // start time. Adding a new LastingEvent does nothing.
    }

    public void LoadAllSounds(bool loadOnlyFailSounds = false)
    {
        // SoundsPlayer is loading in _LAST_ time, so currently just loading all of the sounds at
        // start time.
    }

    public void PlaySequence(IEnumerable<LastingEvent> lastingEvents)
    {
        // Starting a new sequence cancels the one in progress.
        if (playingSequence != null)
            StopCoroutine(playingSequence);
        
        playingSequence = playSequence(lastingEvents);
        StartCoroutine(playingSequence);
    }
    
    private IEnumerator playSequence(IEnumerable<LastingEvent> lastingEvents)
    {
        isPlaying = true;
        foreach (var note in lastingEvents)
        {
            PlayNote(note);
            // One length unit lasts 60/bpm seconds; for example, a value of 0.5 at 120 bpm waits
            // 0.25 s.
            var duration = note.Length.Value * 60/bpm;
            while (duration > 0)
            {
                // Yielding first and then subtracting each frame's time makes every note last at
                // least one frame.
                yield return null;
                if (isPlaying)
                    duration -= Time.deltaTime;
            }
        }
        playingSequence = null;
    }
    
    public void StopSequence()
    {
        // This clears the same state as ResetBeatSequences and also stops every clip tagged with
        // SoundsId.
        sequenceCounter = 0;
        currentVariation = 0;
        sequenceInfo = null;
        SoundsPlayer.StopSoundsWithId(SoundsId);
        if (playingSequence != null)
            StopCoroutine(playingSequence);
    }

    public void ResetSequencer(TimeSignatureEvent ts)
    {
        // A new sequencer for the time signature also restarts voice grouping.
        beatSequencer = new BeatSequencer(ts);
        ResetBeatSequences();
    }

    public void PlayNote(LastingEvent note)
    {
        // The order matters: AdvanceNote sets the counter and variation that play uses to build
        // the path, and only afterwards does FinishAdvanceNote increment the counter.
        AdvanceNote(note);
        play(note, false);
        FinishAdvanceNote(note);
    }

    public void PlayNoteFail(LastingEvent note, bool isPartOfBeatSequence = false)
    {
        // A fail sound counts toward the group only when it belongs to the beat sequence.
        if (isPartOfBeatSequence) AdvanceNote(note);
        play(note, true);
        if (isPartOfBeatSequence) FinishAdvanceNote(note);
    }
    #endregion Player Methods

    #region Beat Analysis
    private void ResetBeatSequences()
    {
        sequenceCounter = 0;
        currentVariation = 0;
        sequenceInfo = null;
    }
    #endregion Beat Analysis

    #region Sounds

    private void AdvanceNote(LastingEvent note)
    {
        var newSoundInfo = soundVariationsInfos[note.Length.Type];
        // A new group starts when the length changes or the group is full. With eighths (2 notes
        // per group), the first note uses clip _1, the second uses _2, and the third resets the
        // counter to 0 and draws a new variation.
        if (newSoundInfo != sequenceInfo || sequenceCounter >= newSoundInfo.NNotes)
        {
            sequenceCounter = 0;
        }

        sequenceInfo = newSoundInfo;

        if (sequenceCounter == 0)
        {
            currentVariation = Random.Range(0, sequenceInfo.NVariations);
        }
    }

    private void FinishAdvanceNote(LastingEvent note)
    {
        sequenceCounter++;
        var analysisResult = beatSequencer.AddToSequence(note);
        // When the sequencer reports a result, grouping restarts so the next note begins a new
        // group.
        if (analysisResult != null) ResetBeatSequences();
    }

    private void play(LastingEvent note, bool isFail)
    {
        var volumeOverride = UserProfile.Active.RhythmiacsVolume;
        string soundPath;
        if (isFail)
        {
            soundPath = getFailSoundPath();
        }
        else
        {
            if (note.Type == MusicEventType.Note)
            {
                soundPath = getNoteSoundPath(note);
            }
            else
            {
                soundPath = getRestSoundPath(note);
                // Rests are still played, but at volume 0 unless rest voices are forced or enabled
                // in the profile.
                volumeOverride = (ForceActiveRestSounds || UserProfile.Active.RestsHaveVoices) ? UserProfile.Active.RhythmiacsVolume : 0;
            }
        }

        SoundsPlayer.PlaySound(Resources.Load<AudioClip>(soundPath), volumeOverride, 0, 1, false, false, SoundsId);
    }

    private string getNoteSoundPath(LastingEvent note)
    {
        // For example, in "Note Voices/120 bpm" a quarter note with variation 1 and counter 0
        // loads "Note Voices/120 bpm/Quarter_v2_1".
        return string.Format("{0}/{1}_v{2}_{3}",  voicesFolder, note.Length.Type, currentVariation + 1, sequenceCounter + 1);
    }

    private string getRestSoundPath(LastingEvent note)
    {
        // A rest always uses clip _1 of the current variation.
        return string.Format("{0}/{1}_Rest_v{2}_1", voicesFolder, note.Length.Type, currentVariation + 1);
    }

    private string getFailSoundPath()
    {
        // The fail clip number is drawn at random from 1 to the None entry's count of 5.
        return string.Format("{0}/{1}_v{2}_1", voicesFolder, "Fail", Random.Range(0, soundVariationsInfos[BeatLengthType.None].NVariations) + 1);
    }
    #endregion Sounds

    #region Local Helper Classes

    // Defines the number of different sounds a nth note has & the number of the different
    // nths notes.
    private class VariationsInfo
    {
        /// <summary>
        /// Number of interchangeable voice sets for this length.
        /// </summary>
        public int NVariations;
        /// <summary>
        /// Number of notes in one group before a new variation is drawn.
        /// </summary>
        public int NNotes;

        public VariationsInfo(int nVariations, int nNotes)
        {
            NVariations = nVariations;
            NNotes = nNotes;
        }
    }

    #endregion Local Helper Classes


}
