/*
 * Records what its AudioSource plays: the raw interleaved samples from the audio thread, and one
 * spectrum per frame. Pressing C, or a four-finger touch outside a 0.2 s cooldown, saves the
 * samples as a WAV through SavWav. The same press writes the list of spectra with BinaryFormatter
 * to persistent data. Nothing is cleared after saving, so each dump holds everything recorded
 * since start.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

// This class is used to test a different sensitivity algorithm for beat detection off of samples coming from a microphone
public class MicrophoneTestRecorder : MonoBehaviour
{
    [SerializeField]
    private int spectrumSize = 1024;
    [SerializeField]
    private string fileName = "mic record test";

    private AudioSource audioSource;
    private int audioChannels;

    /// <summary>
    /// OnAudioFilterRead runs on the audio thread, so samplesForFile is read and written only under
    /// this lock.
    /// </summary>
    private object samplesLock = new object();
    private System.Collections.Generic.List<float> samplesForFile = new System.Collections.Generic.List<float>();
    private System.Collections.Generic.List<float[]> spectrumForFile = new System.Collections.Generic.List<float[]>();
    private BinaryFormatter bf = new BinaryFormatter();

    private float[] spectrum;
    private float touchTimer;

    // Use this for initialization
    void Awake()
    {
        spectrum = new float[spectrumSize];
        audioSource = GetComponent<AudioSource>();
    }

    void Update()
    {
        audioSource.GetSpectrumData(spectrum, 0, FFTWindow.BlackmanHarris);

        // A copy is needed because GetSpectrumData refills the same array every frame.
        float[] current = new float[spectrumSize];
        System.Array.Copy(spectrum, current, spectrumSize);
        spectrumForFile.Add(current);

        if (touchTimer > 0)
            touchTimer -= Time.deltaTime;

        if (Input.GetKeyDown(KeyCode.C) || (Input.touchCount == 4 && touchTimer <= 0))
        {
            float[] samplesTotal;
            lock (samplesLock)
            {
                samplesTotal = samplesForFile.ToArray();
            }

            // The clip's length counts samples per channel, and the snapshot holds them interleaved.
            AudioClip clip = AudioClip.Create(fileName + " - sound.wav", samplesTotal.Length / audioChannels, audioChannels, AudioSettings.outputSampleRate, false);
            clip.SetData(samplesTotal, 0);

            SavWav.Save(fileName + " - sound.wav", clip, false);

            string fileLocation = Application.persistentDataPath + "/" + fileName + " - spectrum.dat";

            using (FileStream fileStream = new FileStream(fileLocation, FileMode.Create, FileAccess.Write))
            {
                bf.Serialize(fileStream, spectrumForFile.ToArray());
            }

            // Starts the cooldown, which gates only the touch path; the C key always saves.
            touchTimer = 0.2f;
        }
    }

    void OnAudioFilterRead(float[] data, int channels)
    {
        // Remembered so the saved clip gets the same channel count as the audio.
        audioChannels = channels;

        lock (samplesLock)
        {
            for (int i = 0; i < data.Length; i++)
                samplesForFile.Add(data[i]);
        }
    }
}
