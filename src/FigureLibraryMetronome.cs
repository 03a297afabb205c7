/*
 * Plays metronome clicks for one measure: a coroutine counts down each beat by scaling frame time
 * with the BPM and PlayingSpeed, sounding the tac clip on beat 0 and tic on the rest. Play starts
 * the routine or, while it still runs, only resumes it; Pause freezes the countdown without ending
 * it, and Stop ends it so the next Play starts over.
 */
using System.Collections;
using UnityEngine;

public class FigureLibraryMetronome : MonoBehaviour
{
	private AudioClip ticSound;
	private AudioClip tacSound;

	/// <summary>
	/// Multiplies the tempo; 0 freezes the countdown as Pause does.
	/// </summary>
	public float PlayingSpeed = 1f;

	private bool isPlaying;

	private Coroutine playCoroutine;

	private void Awake()
	{
		ticSound = Resources.Load<AudioClip>("Metronome/Sounds/Metronome Tic");
		tacSound = Resources.Load<AudioClip>("Metronome/Sounds/Metronome Tac");
	}

	private void OnDestroy()
	{
	}

	public void Play(TimeSignatureEvent ts, float bpm, float startingTime = 0f, float endingTime = 0f)
	{
		this.isPlaying = true;
		if (this.playCoroutine == null)
		{
			this.playCoroutine = this.StartCoroutine(this.PlayRoutine(ts, bpm, startingTime, endingTime));
		}
	}

	public void Pause()
	{
		this.isPlaying = false;
	}

	public void Stop()
	{
		this.isPlaying = false;
		if (this.playCoroutine != null)
		{
			this.StopCoroutine(this.playCoroutine);
			this.playCoroutine = null;
		}
	}

	/// <summary>
	/// An endingTime of 0 means the whole time signature length. The routine ends after the last
	/// beat of the measure or once currentTime reaches endingTime, then clears its handle so Play
	/// can start it again.
	/// </summary>
	private IEnumerator PlayRoutine(TimeSignatureEvent ts, float bpm, float startingTime, float endingTime)
	{
		// The index of the next beat boundary, the one timeUntilNextBeat counts to, e.g. 1.4 beats
		// gives beat 2.
		int currentBeat = Mathf.CeilToInt(startingTime / ts.BeatUnitLength.Value);
		// In beat units: with BeatUnitLength 1, startingTime 1.4 gives 0.6, and 2.0 gives 0, so
		// that beat sounds at once.
		float timeUntilNextBeat = (ts.BeatUnitLength.Value - startingTime % ts.BeatUnitLength.Value) % ts.BeatUnitLength.Value;
		float beatsPerSecond = bpm / 60f;
		if (endingTime == 0f)
		{
			endingTime = ts.Length();
		}
		float currentTime = startingTime;
		while (currentBeat < ts.BeatsPerMeasure)
		{
			if (timeUntilNextBeat > 0f)
			{
				do
				{
					yield return null;
					if (this.isPlaying)
					{
						// At 120 BPM and speed 1 this takes off 2 per second, i.e. 0.5 s per
						// 1-unit beat.
						timeUntilNextBeat -= Time.deltaTime * beatsPerSecond * this.PlayingSpeed;
					}
				}
				while (timeUntilNextBeat > 0f);
			}
			currentTime += ts.BeatUnitLength.Value + timeUntilNextBeat;
			if (currentTime >= endingTime)
			{
				break;
			}
			this.PlaySound(currentBeat == 0);
			// Adds a beat rather than resetting, so the overshoot of the frame that crossed zero
			// shortens the next wait.
			timeUntilNextBeat += ts.BeatUnitLength.Value;
			currentBeat++;
		}
		this.playCoroutine = null;
	}

	private void PlaySound(bool isMainBeat)
	{
		SoundsPlayer.PlaySound(isMainBeat ? this.tacSound : this.ticSound, UserProfile.Active.MetronomeVolume, 0f, 1f, false, false);
	}
}
