using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Beat detector comparing each frame with a short running average and with an adaptive silence
/// floor.
/// </summary>
public class SpectrogramAnalyzer_Final : SpectrogramAnalyzer
{
    private Queue<float[]> spectrumHistoryForAverage = new Queue<float[]>();
    private Queue<EnergyAndTime> energyHistory = new Queue<EnergyAndTime>();

    [Header("Detection Settings")]

    [SerializeField]
    private float avgForBandsAboveSilence_IncreaseFromAvg = 1.4f;
    [SerializeField]
    private float avgForBandsAboveSilence_IncreaseFromSilence = 18;
    [SerializeField]
    private float minSpectrumBandIntensity = 0.00000001f;
    [SerializeField]
    private int sizeOfSpectrumHistoryForAverage = 5;

    [Header("Silence")]
    [SerializeField]
    private float delayForSilenceCalc = 1f;
    [SerializeField]
    private float historySizeInSeconds = 6.6666f;
    [SerializeField]
    private float startingSilenceValue = 0.000004f;
    [SerializeField]
    private bool allowConsecutiveBeats = false;

    [Header("Sensitivity")]
    [SerializeField]
    private float thresholdMin = 0.9f;
    [SerializeField]
    private float thresholdMax = 2.1f;
    [SerializeField]
    private float detectBeatDelay = 1f;

    [SerializeField]
    private bool lotsOfPrints = false;

    private float[] spectrumAverage;

    private float currentDelayForSilenceCalc = 0;
    private float currentDetectBeatDelay = 0;

    private bool isInConsecutiveBeats = false;
    [NonSerialized]
    public float silenceValue;

    private System.Text.StringBuilder sb;

    private struct EnergyAndTime
    {
        public float Energy;
        public float Time;

        public EnergyAndTime(float energy, float time)
        {
            Energy = energy;
            Time = time;
        }

    }

    public override void SetSensitivity(float sensitivity)
    {
        // Same linear blend as the other analyzers: sensitivity 0 gives 2.1, 1 gives 0.9, so
        // higher sensitivity needs a smaller jump above the average.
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
        // Only the local copy changes here; spectrumAverage keeps the full length passed in, and
        // the analysis range comes from endAnalysisIndex.
        spectrumSize = (int)(nyquistInputInHz / frequencyPerBin);

        spectrumHistoryForAverage.Clear();
        energyHistory.Clear();
        silenceValue = startingSilenceValue;
        currentDelayForSilenceCalc = 0;
        currentDetectBeatDelay = 0;
        isInConsecutiveBeats = false;
        // Unlike the other variants, analysis starts at bin 0 and no low frequencies are skipped.
        startAnalysisIndex = 0;
        endAnalysisIndex = spectrumSize;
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
        float[] oldSpectrumHistory = null;
        // Recycles the oldest history array as the buffer for the new frame, so a full history
        // allocates nothing per frame.
        while (spectrumHistoryForAverage.Count >= sizeOfSpectrumHistoryForAverage)
            oldSpectrumHistory = spectrumHistoryForAverage.Dequeue();

        int size = _spectrum.Length;

        if (oldSpectrumHistory == null)
            oldSpectrumHistory = new float[size];

        // The history array must be at least as long as the incoming spectrum, because sizes are
        // never reallocated after the first frame.
        Array.Copy(_spectrum, oldSpectrumHistory, size);

        spectrumHistoryForAverage.Enqueue(oldSpectrumHistory);

        for (int i = 0; i < size; i++)
            spectrumAverage[i] = 0;

        foreach (float[] spectrum in spectrumHistoryForAverage)
        {
            for (int i = 0; i < size; i++)
                spectrumAverage[i] += spectrum[i];
        }

        int count = spectrumHistoryForAverage.Count;
        // After this, spectrumAverage includes the current frame, so a sudden sound is compared
        // against an average it already raises.
        for (int i = 0; i < size; i++)
            spectrumAverage[i] /= count;

        float Energy = 0;
        for (int i = 0; i < size; i++)
            Energy += oldSpectrumHistory[i];
        Energy /= size;

        // Waits delayForSilenceCalc seconds before adapting the silence floor, so startup noise
        // does not set it.
        if (currentDelayForSilenceCalc < delayForSilenceCalc)
            currentDelayForSilenceCalc += deltaTime;
        else
            CalculateAverageSilence(oldSpectrumHistory, Energy);


        int numAbove0 = 0;
        float totalIntensityIncreaseFromAvg = 0;
        float totalIntensityIncreaseFromSilence = 0;
        for (int i = 0; i < size; i++)
        {
            float s = oldSpectrumHistory[i];

            // Near-zero bins are skipped so they neither divide by a tiny average nor count toward
            // the per-band mean.
            if (s < minSpectrumBandIntensity)
                continue;

            numAbove0++;

            totalIntensityIncreaseFromAvg += s / spectrumAverage[i];
            totalIntensityIncreaseFromSilence += s / silenceValue;
        }

        // Detection is muted for detectBeatDelay seconds after Init, but the averages and silence
        // floor still update during that time.
        if (currentDetectBeatDelay < detectBeatDelay)
        {
            currentDetectBeatDelay += deltaTime;
            return false;
        }

        // Both ratios are means over bins above the minimum; if no bin qualifies, numAbove0 is 0,
        // both sides become NaN and the test is false.
        bool isBeat = totalIntensityIncreaseFromAvg / numAbove0 >= avgForBandsAboveSilence_IncreaseFromAvg &&
            totalIntensityIncreaseFromSilence / numAbove0 >= avgForBandsAboveSilence_IncreaseFromSilence;

        if (allowConsecutiveBeats)
            return isBeat;

        // Edge trigger: returns true only on the first frame of a run of detections and rearms
        // once a frame fails.
        if (isBeat && !isInConsecutiveBeats)
        {
            isInConsecutiveBeats = true;
            return true;
        }

        if (!isBeat && isInConsecutiveBeats)
            isInConsecutiveBeats = false;
        return false;
    }

    private void CalculateAverageSilence(float[] spectrum, float energy)
    {
        // Frames under a fifth of the current floor are ignored, so one silent frame cannot pull
        // the floor toward zero.
        if (energy < silenceValue / 5)
            return;

        float currentTime = Time.time;
        energyHistory.Enqueue(new EnergyAndTime(energy, currentTime));

        // Drops entries older than historySizeInSeconds by Time.time; the entry just added always
        // stays, so Peek never runs on an empty queue.
        while (currentTime - energyHistory.Peek().Time > historySizeInSeconds)
            energyHistory.Dequeue();

        // Set it to the lowest energy in the history
        silenceValue = float.MaxValue;
        foreach (var e in energyHistory)
        {
            if (silenceValue > e.Energy && e.Energy > minSpectrumBandIntensity)
                silenceValue = e.Energy;
        }
    }
}
