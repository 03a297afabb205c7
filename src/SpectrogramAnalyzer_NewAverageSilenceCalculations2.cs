using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Variant that applies two sets of thresholds, one over all non-silent bins and one over bins
/// above the silence floor, and restricts analysis to a configurable frequency slice.
/// </summary>
public class SpectrogramAnalyzer_NewAverageSilenceCalculations2 : SpectrogramAnalyzer
{
    private Queue<float[]> spectrumHistoryForAverage = new Queue<float[]>();
    private Queue<float> energyHistory = new Queue<float>();

    [Header("Detection Settings")]
    public float minPercentOfBandsAbove0;
    public float avgForBandsAbove0_IncreaseFromAvg;
    public float avgForBandsAbove0_IncreaseFromSilence;

    public float avgForBandsAboveSilence_IncreaseFromAvg = 1.4f;
    public float avgForBandsAboveSilence_IncreaseFromSilence = 18;
    public float minPercentOfBandsAboveSilence;

    public float minSpectrumBandIntensity = 0.00000001f;
    public int sizeOfSpectrumHistoryForAverage = 5;
    public float globalSilenceMultiplicativeThreshold;
    public float perBandSilenceMultiplicativeThreshold;
    public bool allowConsecutiveBeats = false;

    [Header("Sensitivity")]
    [SerializeField]
    private float thresholdMin = 0.9f;
    [SerializeField]
    private float thresholdMax = 2.1f;

    [Header("Silence")]
    public int startingFrameCount = 20;
    public int historySizeForSilence = 400;

    [Header("Spectrum limiters")]
    public float startingFrequencyPercent = 0f;
    public float endingFrequencyPercent = 1f;

    public bool lotsOfPrints = false;

    private float[] spectrumAverage;

    private int frameCount;
    private bool isInConsecutiveBeats = false;
    [NonSerialized]
    public float silenceValue;

    private System.Text.StringBuilder sb;

    public override void SetSensitivity(float sensitivity)
    {
        // Sensitivity 0 gives 2.1, 1 gives 0.9, and it only changes the above-silence average
        // threshold.
        avgForBandsAboveSilence_IncreaseFromAvg = (1 - sensitivity) * thresholdMax + sensitivity * thresholdMin;
    }

    public override void Init(int outputSampleRate, int inputSampleRate, int spectrumSize)
    {
        if (spectrumAverage == null || spectrumAverage.Length != spectrumSize)
            spectrumAverage = new float[spectrumSize];
        else
            Array.Clear(spectrumAverage, 0, spectrumAverage.Length);

        // Because we're using a Unity spectrum, the "frequencies" we receive go from 0 to the nyquist frequency of the output sample rate, instead of
        // 0 to nyquist of the input sample rate. But, because we're processing audio in real-time, we should ignore everything that's above the nyquist
        // frequency of the input audio. That means we're ignoring half of the frequency spectrum, because a 0 to X range (from our input) is the same as 0 to Y from the output,
        // therefore, we will only analyze half of the 0 to Y spectrum.

        float nyquistOutputInHz = outputSampleRate / 2; // the nyquist frequency is always the sample rate / 2
        float nyquistInputInHz = Mathf.Min(inputSampleRate / 2, nyquistOutputInHz);

        float frequencyPerBin = nyquistOutputInHz / spectrumSize;
        // The percents select a slice of the input's usable band; for example 0.25 to 0.75 of a
        // 24000 Hz range covers 6000 to 18000 Hz.
        endAnalysisIndex = (int)(nyquistInputInHz * endingFrequencyPercent / frequencyPerBin);
        startAnalysisIndex = (int)(nyquistInputInHz * startingFrequencyPercent / frequencyPerBin);

        spectrumHistoryForAverage.Clear();
        energyHistory.Clear();
        // The silence floor starts at the minimum band intensity rather than a tuned value.
        silenceValue = minSpectrumBandIntensity;
        frameCount = 0;
        isInConsecutiveBeats = false;
        sb = new System.Text.StringBuilder();
    }

    // Called just before finishing an analyzation. Useful for final debug or removing unneeded objects from scene
    public override void Finish()
    {
        if (lotsOfPrints)
        {
            // Write 120 lines each time because that's the buffer's limit on number of lines
            string[] lines = sb.ToString().Split('\n');
            for (int i = 0; i < lines.Length; i += 120)
            {
                Debug.Log(string.Join("\n", lines, i, Mathf.Min(lines.Length - i, 120)));
            }
        }
    }

    public override bool AnalyzeSpectrum(float[] _spectrum, float deltaTime)
    {
        int size = _spectrum.Length;
        // Allocates a fresh copy every frame because the caller may reuse its array and the
        // history must keep each frame.
        float[] spectrum = new float[size];
        for (int i = 0; i < size; i++)
            spectrum[i] = _spectrum[i];

        spectrumHistoryForAverage.Enqueue(spectrum);
        while (spectrumHistoryForAverage.Count > sizeOfSpectrumHistoryForAverage)
            spectrumHistoryForAverage.Dequeue();

        for (int i = 0; i < size; i++)
            spectrumAverage[i] = 0;

        foreach (float[] aSpectrum in spectrumHistoryForAverage)
        {
            for (int i = 0; i < size; i++)
                spectrumAverage[i] += aSpectrum[i];
        }

        for (int i = 0; i < size; i++)
            spectrumAverage[i] /= spectrumHistoryForAverage.Count;

        float Energy = 0;
        for (int i = startAnalysisIndex; i < endAnalysisIndex; i++)
            Energy += spectrum[i];
        // Divides by the width of the slice; if start equals end this is a division by zero and
        // Energy becomes NaN.
        Energy /= endAnalysisIndex - startAnalysisIndex;

        CalculateAverageSilence(spectrum, Energy);

        int numAbove0 = 0;
        int aboveSilenceCount = 0;
        float totalIntensityIncreaseFromAvg = 0;
        float totalIntensityIncreaseFromSilence = 0;
        float totalAbove0IncreaseFromAvg = 0;
        float totalAbove0IncreaseFromSilence = 0;
        for (int i = startAnalysisIndex; i < endAnalysisIndex; i++)
        {
            float s = spectrum[i];

            if (s < minSpectrumBandIntensity)
                continue;

            numAbove0++;
            totalAbove0IncreaseFromAvg += s / spectrumAverage[i];
            totalAbove0IncreaseFromSilence += s / silenceValue;

            // Only bins above the scaled floor count toward the second threshold set.
            if (s > silenceValue * perBandSilenceMultiplicativeThreshold)
            {
                aboveSilenceCount++;
                totalIntensityIncreaseFromAvg += s / spectrumAverage[i];
                totalIntensityIncreaseFromSilence += s / silenceValue;
            }
        }

        // All seven conditions must hold; a zero aboveSilenceCount makes its ratios NaN, which
        // fails the test.
        bool hadBeat = (float)numAbove0 / (float)(endAnalysisIndex - startAnalysisIndex) >= minPercentOfBandsAbove0 &&
            totalAbove0IncreaseFromAvg / numAbove0 >= avgForBandsAbove0_IncreaseFromAvg &&
            totalAbove0IncreaseFromSilence / numAbove0 >= avgForBandsAbove0_IncreaseFromSilence

            && (float)aboveSilenceCount / (float)(endAnalysisIndex - startAnalysisIndex) >= minPercentOfBandsAboveSilence &&
            totalIntensityIncreaseFromAvg / aboveSilenceCount >= avgForBandsAboveSilence_IncreaseFromAvg &&
            totalIntensityIncreaseFromSilence / aboveSilenceCount >= avgForBandsAboveSilence_IncreaseFromSilence

            && Energy > silenceValue * globalSilenceMultiplicativeThreshold;

        if (allowConsecutiveBeats)
            return hadBeat;

        if (hadBeat && !isInConsecutiveBeats)
        {
            isInConsecutiveBeats = true;
            return true;
        }

        if (!hadBeat && isInConsecutiveBeats)
            isInConsecutiveBeats = false;
        return false;
    }

    private void CalculateAverageSilence(float[] spectrum, float energy)
    {
        // Ignores the first startingFrameCount frames, counted per call, before the floor starts
        // adapting.
        if (frameCount < startingFrameCount)
        {
            ++frameCount;
            return;
        }

        if (energy < silenceValue / 5)
            return;

        energyHistory.Enqueue(energy);
        // The history is capped by frame count rather than by time, so its span in seconds depends
        // on the frame rate.
        while (energyHistory.Count > historySizeForSilence)
            energyHistory.Dequeue();

        // Set it to the lowest energy in the history
        silenceValue = float.MaxValue;
        foreach (var e in energyHistory)
        {
            if (silenceValue > e && e > minSpectrumBandIntensity)
                silenceValue = e;
        }
    }
}
