/*
 * Reports a beat when more than percentAboveThreshold of all the bins it receives reach threshold.
 * Only the rising edge counts: after a beat it stays silent until a frame drops below that
 * fraction. Sensitivity moves threshold linearly, from thresholdMax at 0 to thresholdMin at 1.
 */
using UnityEngine;

public class SpectrogramAnalyzer_EzNoobs : SpectrogramAnalyzer
{
    [Header("Detection Settings")]
    public float threshold = 0.0001f;
    public float percentAboveThreshold = 0.55f;

    bool hadBeat;

    [Header("Sensitivity")]
    [SerializeField]
    float thresholdMin = 0.0000001f;
    [SerializeField]
    float thresholdMax = 0.001f;

    public override void SetSensitivity(float sensitivity)
    {
        // Example: sensitivity 0.5 gives 0.5 × 0.001 + 0.5 × 0.0000001 = 0.00050005.
        threshold = (1 - sensitivity) * thresholdMax + sensitivity * thresholdMin;
    }

    public override void Init(int outputSampleRate, int inputSampleRate, int spectrumSize)
    {
        float nyquistOutputInHz = outputSampleRate / 2;
        float nyquistInputInHz = Mathf.Min(inputSampleRate / 2, nyquistOutputInHz);

        // Example: with a 48000 output rate, a 44100 input rate and 1024 bins, each bin is 24000 /
        // 1024 = 23.4375 Hz. That gives an end index of 940 and a start index of 38, the bin for
        // 900 Hz.
        float frequencyPerBin = nyquistOutputInHz / spectrumSize;
        endAnalysisIndex = (int)(nyquistInputInHz / frequencyPerBin);
        startAnalysisIndex = (int)(900 / frequencyPerBin);
        hadBeat = false;
    }

    public override bool AnalyzeSpectrum(float[] spectrum, float deltaTime)
    {
        int above = 0;
        for (int i = 0; i < spectrum.Length; i++)
        {
            if (spectrum[i] >= threshold)
                above++;
        }

        bool nowBeat = (above / (float)spectrum.Length) > percentAboveThreshold;
        if (nowBeat && !hadBeat)
        {
            hadBeat = true;
            return true;
        }
        if (!nowBeat && hadBeat)
        {
            hadBeat = false;
        }

        return false;
    }
}
