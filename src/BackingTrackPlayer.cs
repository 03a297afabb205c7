/*
 * Plays the backing track for the current exercise at the profile's difficulty tempo. The clip is
 * loaded in Awake and again whenever the difficulty changes. Stop reloads the clip in infinite
 * mode and notifies OnStop. FadeOutAndStop fades the track for half a second and then calls Stop.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class BackingTrackPlayer : MonoBehaviour
{
    public AudioSource AudioSource;
    public System.Action OnStop;

    private bool isPlaying;

    public bool IsPlaying
    {
        get { return isPlaying; }
    }

    #region Initialization

    private void Awake()
    {
        Events.AddListener<DifficultyChangeEvent>(onDifficultyChanged);
        loadClip();
    }

    private void OnDestroy()
    {
        Events.RemoveListener<DifficultyChangeEvent>(onDifficultyChanged);
    }

    #endregion

    #region Player

    private void onDifficultyChanged(DifficultyChangeEvent ev)
    {
        loadClip();
    }

    private void loadClip()
    {
        var totemNum = Overlord.CurrentExercise.TotemNum;
        if (totemNum > Progress.NumberOfStoryTotems)
            totemNum = UnityEngine.Random.Range(0, Progress.NumberOfStoryTotems) + 1; // For projects with > 8Totem, randomly choose one between Totem 1 to 8. 
        // For example, totem 2 at a default of 100 bpm loads "Backing Tracks/Totem 2 Backing Track
        // 100bpm".
        string trackPath = string.Format("Backing Tracks/Totem {0} Backing Track {1}bpm", totemNum, UserProfile.Active.Difficulty.DefaultBpm());
        AudioSource.clip = Resources.Load<AudioClip>(trackPath);
    }

    public void Play()
    {
        // Volume is read from the profile on each Play, so settings changed while paused apply on
        // resume.
        AudioSource.volume = UserProfile.Active.BackingTrackVolume;

        AudioSource.Play();
        isPlaying = true;
    }

    public void Pause()
    {
        AudioSource.Pause();
        isPlaying = false;
    }

    public void Stop()
    {
        if (Overlord.CurrentExercise.IsInfinite())
            loadClip(); // Restart the track since the Infinite Game mode is a continues loop. 
        AudioSource.Stop();
        isPlaying = false;

        OnStop?.Invoke();
    }

    public void FadeOutAndStop()
    {
        if (!isPlaying)
            return;

        // A fade already running is stopped, so Stop and OnStop come once.
        StopCoroutine("fadeOutAndStop");
        // The coroutine is started by name so that StopCoroutine by name can find it.
        StartCoroutine("fadeOutAndStop");
    }

    private IEnumerator fadeOutAndStop()
    {
        fadeOut();
        // The wait matches the half-second fade, so Stop runs once the volume has reached zero.
        yield return new WaitForSeconds(.5f);
        Stop();
    }

    private void fadeOut()
    {
        AudioSource.FadeTo(0f, .5f);
    }

    #endregion
}
