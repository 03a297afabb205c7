/*
 * Wraps an AudioSource and a pluggable SpectrogramAnalyzer to detect beats frame by frame.
 * Initialize must run first: it allocates two 1024-bin spectrum arrays and passes the sample rates
 * to the analyzer. Each Update fills those arrays from the source and raises OnBeat when the
 * analyzer reports a beat.
 */
using UnityEngine;

public class AudioAnalyser
{
    protected const int SpectrumSize = 1024;
    protected const FFTWindow SpectrumWindowType = FFTWindow.BlackmanHarris;
    protected AudioSource audioSource;
    protected SpectrogramAnalyzer algorithm;
    protected float[] spectrum0;
    protected float[] spectrum1;

    public event System.Action OnBeat;

    public float[] Spectrum0 {
        get { return spectrum0; }
    }

    public float[] Spectrum1 {
        get { return spectrum1; }
    }

    public void Initialize(AudioSource audioSource, int outputSampleRate, int inputSampleRate, SpectrogramAnalyzer algorithm) {
        this.audioSource = audioSource;
        this.algorithm = algorithm;
        // One array per stereo channel; both are exposed read-only through Spectrum0 and
        // Spectrum1.
        AudioProcessingUtils.CreateStereoArrays(ref spectrum0, ref spectrum1, SpectrumSize);

        algorithm.Init(outputSampleRate, inputSampleRate, SpectrumSize);
    }

    private bool showDebug;

    public void Update() {
        AudioProcessingUtils.FillSpectrum(audioSource, spectrum0, spectrum1, SpectrumWindowType);
        // Only spectrum0 is analyzed, and Time.deltaTime lets the analyzer turn changes into rates
        // per second.
        if (algorithm.AnalyzeSpectrum(spectrum0, Time.deltaTime)) {
            OnBeat();
        }
    }
}
