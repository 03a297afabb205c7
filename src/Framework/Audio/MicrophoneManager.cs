using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Listens to a microphone: records the device into a looping clip and plays that clip through the
/// AudioSource on this object, so that its spectrum can be read. While listening, OnUpdate is raised
/// every frame.
/// </summary>
public class MicrophoneManager : MonoBehaviour
{
    // The recording loops over this many seconds; playback follows just behind the recording.
    private const int ClipLengthSeconds = 1;

    public event Action OnUpdate;

    public AudioSource AudioSource { get; private set; }

    /// <summary>The rate at which the device is recorded.</summary>
    public int InputSampleRate { get; private set; }

    public bool IsListening { get; private set; }

    private string deviceName;
    private Coroutine starting;

    private void Awake()
    {
        AudioSource = GetComponent<AudioSource>();
    }

    private void OnDestroy()
    {
        StopListening();
    }

    /// <summary>
    /// Starts recording the device (the default device when null). onStarted is called once the
    /// recording has begun and its clip plays; onError with the reason when the device cannot start.
    /// </summary>
    public void StartListening(string deviceName, Action onStarted, Action<string> onError)
    {
        StopListening();
        InputSampleRate = AudioSettings.outputSampleRate;
        var clip = Microphone.Start(deviceName, true, ClipLengthSeconds, InputSampleRate);
        if (clip == null)
        {
            onError("The microphone " + (deviceName ?? "(default)") + " could not be started.");
            return;
        }
        this.deviceName = deviceName;
        AudioSource.clip = clip;
        AudioSource.loop = true;
        starting = StartCoroutine(PlayOnceRecording(onStarted));
    }

    private IEnumerator PlayOnceRecording(Action onStarted)
    {
        // Playing before the first samples are written would read the clip's silence.
        while (Microphone.GetPosition(deviceName) <= 0)
            yield return null;

        starting = null;
        AudioSource.Play();
        IsListening = true;
        onStarted();
    }

    public void StopListening()
    {
        if (starting != null)
            StopCoroutine(starting);
        starting = null;
        IsListening = false;
        Microphone.End(deviceName);
        if (AudioSource != null)
        {
            AudioSource.Stop();
            AudioSource.clip = null;
        }
    }

    private void Update()
    {
        if (IsListening)
            OnUpdate?.Invoke();
    }
}
