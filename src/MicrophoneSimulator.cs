/*
 * Holds the inspector settings for replaying recorded spectrum files through a spectrogram
 * analyzer. These are the files and the sample rates they were recorded at, the analyzer, the
 * output images, a simulated frame time, scaling factors, and a sensitivity slider from 0 to 1.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SpectrumFileData
{
    public string FileName;
    public int OutputSampleRate;
    public int InputSampleRate;
}

public class MicrophoneSimulator : MonoBehaviour
{
    [SerializeField]
    private SpectrogramAnalyzer algorithm = null;
    [SerializeField]
    private RawImage[] rawImages = null;
    [SerializeField]
    private SpectrumFileData[] spectrumFileInfos = null;

    [SerializeField]
    private float simulatedDeltaTime = 1f / 60f;

    [SerializeField]
    private float spectrumScale = 100;
    [SerializeField]
    private float averageSilenceMultiplier = 1000000;

    [Header("Sensitivity Tester")]
    [Range(0f, 1f)]
    [SerializeField]
    private float sensitivity = 0.5f;
}
