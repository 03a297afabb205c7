/*
 * Turns microphone audio into simulated presses on an instrument button. Microphone updates feed
 * an AudioAnalyser, which raises OnBeat using the configured spectrogram analyzer. Each beat sends
 * pointer enter and down to the instrument's button, and a coroutine sends pointer up after
 * instrumentUpInterval. Profile events change the sensitivity and switch listening on or off, and
 * a game reset restarts the microphone.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameBeatDetector : MonoBehaviour
{
    [SerializeField]
    private MicrophoneManager microphone = null;
    [SerializeField]
    private InstrumentController instrument = null;
    [SerializeField]
    private Image microphoneIndicator = null;
    [SerializeField]
    private bool useMinBeatInterval = false;
    [Space]
    [SerializeField]
    private float instrumentUpInterval = 0.1f;
    [SerializeField]
    private SpectrogramAnalyzer algorithm;

    private AudioAnalyser audioAnalyser;

    /// <summary>
    /// Set while a press is held, but only when useMinBeatInterval is on; beats that arrive
    /// meanwhile are dropped.
    /// </summary>
    private bool beatActive = false;
    private WaitForSeconds instrumentUpIntervalInstruction;

    private void Awake()
    {
        Events.AddListener<MicrophoneSensitivityChangeEvent>(OnMicrophoneSensitivityChanged);
        Events.AddListener<UseMicrophoneChangeEvent>(this.OnUseMicrophoneChanged);
        Events.AddListener<ResetGameEvent>(OnReset);

        // The wait is built once and reused by every coroutine, so changing instrumentUpInterval
        // later does not change it.
        instrumentUpIntervalInstruction = new WaitForSeconds(instrumentUpInterval);
    }

    private void OnDestroy()
    {
        Events.RemoveListener<MicrophoneSensitivityChangeEvent>(OnMicrophoneSensitivityChanged);
        Events.RemoveListener<UseMicrophoneChangeEvent>(this.OnUseMicrophoneChanged);
        Events.RemoveListener<ResetGameEvent>(OnReset);
    }

    private void Start()
    {
        audioAnalyser = new AudioAnalyser();
        audioAnalyser.OnBeat += OnBeat;

        // The analyser must exist before ResetMicrophone starts listening, because
        // OnMicrophoneStart initializes it.
        microphone.OnUpdate += audioAnalyser.Update;

        ResetMicrophone();

        algorithm.SetSensitivity(UserProfile.Active.MicrophoneSensitivity);
    }

    private void OnMicrophoneSensitivityChanged(MicrophoneSensitivityChangeEvent ev)
    {
        algorithm.SetSensitivity(ev.MicrophoneSensitivity);
    }

    private void OnUseMicrophoneChanged(UseMicrophoneChangeEvent ev)
    {
        if (ev.UseMicrophone == microphone.IsListening)
            return; // Nothing changed

        if (ev.UseMicrophone)
            StartListening();
        else
            StopListening();
    }

    private void OnReset(ResetGameEvent ev)
    {
        ResetMicrophone();
    }

    private void ResetMicrophone()
    {
        if (UserProfile.Active.UseMicrophone)
        {
            // Stopping first lets a reset restart a microphone that is already running; during the
            // tutorial it stays stopped.
            StopListening();
            if (!Overlord.IsTutorial)
                StartListening();
        }
        else
        {
            microphoneIndicator.enabled = false;
        }
    }

    private void StartListening()
    {
        // On failure the player only sees a message; the analyser is initialized only on success,
        // through OnMicrophoneStart.
        microphone.StartListening(UserProfile.Active.SelectedMicrophone, OnMicrophoneStart, (error) =>
        {
            InformationDialog.Create(Language.Get("cant-play-without-microphone"));
        });
    }

    private void OnMicrophoneStart()
    {
        // The analyser is bound to the microphone's source and both sample rates only after the
        // microphone has actually started.
        audioAnalyser.Initialize(microphone.AudioSource, UnityEngine.AudioSettings.outputSampleRate, microphone.InputSampleRate, algorithm);
        microphoneIndicator.enabled = true;
    }

    private void StopListening()
    {
        microphone.StopListening();
        microphoneIndicator.enabled = false;
    }

    private void OnBeat()
    {
        // An interval of zero or less skips the hold check, so every beat presses; otherwise beats
        // are ignored while beatActive is set.
        if (!beatActive || instrumentUpInterval <= 0)
        {
            // Raised only around the synthetic pointer calls and cleared right after them.
            instrument.IsArtificialPress = true;

            MouseSimulator.SimulatePointerEnter(instrument.ButtonObject);
            MouseSimulator.SimulatePointerDown(instrument.ButtonObject);

            instrument.IsArtificialPress = false;

            StartCoroutine(PointerUpOnInstrument());
        }
    }

    IEnumerator PointerUpOnInstrument()
    {
        // Without useMinBeatInterval, beatActive stays false, so overlapping beats each run their
        // own press-and-release coroutine.
        if (useMinBeatInterval)
            beatActive = true;

        yield return instrumentUpIntervalInstruction;

        instrument.IsArtificialPress = true;
        MouseSimulator.SimulatePointerUp(instrument.ButtonObject);
        instrument.IsArtificialPress = false;

        if (useMinBeatInterval)
            beatActive = false;
    }
}
