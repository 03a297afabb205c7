/*
 * Detects beats by comparing each frame's spectrum with the average of the last few frames, within
 * a band between about 900 Hz and the lower of the two Nyquist limits. A beat also needs the
 * band's mean energy to exceed a running "silence" level. That level is averaged only from
 * stretches where the energy barely changes. SetSensitivity moves the three thresholds between
 * their tuned minimum and maximum values.
 */
using System.Collections.Generic;
using UnityEngine;	

public class SpectrogramAnalyzer_BestSoFar : SpectrogramAnalyzer
{
    [Header("Detection Settings")] 
    public float threshold = 1.5f;
    public float averageSilenceThreshold = 1f;
    public int maxHistorySize = 5;
    public float minSpectrumBandIntensity = 0.000000001f;
    
    public float slopeAngleThreshold = 0.6f;
    public int numSamplesToCount = 10;
    public int averageQueueSize = 300;

    [Header("Sensitivity")]
    [SerializeField] private float thresholdMin = 1.3f;
    [SerializeField] private float thresholdMax = 1.6f;
    
    [SerializeField] private float averageSilenceThresholdMin = 1f;
    [SerializeField] private float averageSilenceThresholdMax = 3f;
    
    [SerializeField] private float slopeAngleThresholdMin = 0.6f;
    [SerializeField] private float slopeAngleThresholdMax = 3f;
    
    private Queue<float[]> spectrumHistoryQueue = new Queue<float[]>();
    private Queue<float> energyQueue = new Queue<float>();
    private Queue<float> averageQueue = new Queue<float>();

    private float[] spectrumAverage;
    private float previousEnergy;
    public  float averageSilence;

    private int numSamplesBelowThreshold;
    
    public override void SetSensitivity(float sensitivity) {
        // Sensitivity 0 gives the maximum, stricter values, and 1 gives the minimum ones. At 0.5,
        // for example, threshold = 0.5 * 1.6 + 0.5 * 1.3 = 1.45.
        threshold = (1 - sensitivity) * thresholdMax + sensitivity * thresholdMin;
        averageSilenceThreshold = (1 - sensitivity) * averageSilenceThresholdMax + sensitivity * averageSilenceThresholdMin;
        slopeAngleThreshold = (1 - sensitivity) * slopeAngleThresholdMax + sensitivity * slopeAngleThresholdMin;
    }

    public override void Init(int outputSampleRate, int inputSampleRate, int spectrumSize) {

        // The array is allocated once and cleared on later calls, so calling Init again with a
        // larger spectrum size keeps the old length.
        if (spectrumAverage == null) {
            spectrumAverage = new float[spectrumSize]; 
        }
        else {
            System.Array.Clear(spectrumAverage, 0, spectrumAverage.Length);
        }
        
        // For example, 48000 output and 44100 input give a step of 24000 / 1024 = 23.4375 Hz, an
        // end index of 22050 / 23.4375 = 940 and a start index of 900 / 23.4375 = 38.
        int maxOutputProcessingFreq = outputSampleRate / 2;
        var maxInputFreq = inputSampleRate / 2;
        int maxAnalysisFreq = Mathf.Min(maxInputFreq, maxOutputProcessingFreq);
        float stepFreq = (float)maxOutputProcessingFreq / spectrumSize;
        endAnalysisIndex = (int) (maxAnalysisFreq / stepFreq);
        startAnalysisIndex = (int)(900f / stepFreq); // 1250 for Drum % 900 for Choice & Math
        
        spectrumHistoryQueue.Clear();
        energyQueue.Clear();
        averageQueue.Clear();

        previousEnergy = 0;
        averageSilence = 0;
        numSamplesBelowThreshold = 0;
    }

    public override bool AnalyzeSpectrum(float[] spectrum, float deltaTime) {
        var spectrumSize = spectrum.Length;
        
        // The caller refills its array each frame, so a copy is stored in the history.
        var newSpectrum = new float[spectrumSize];
        System.Array.Copy(spectrum, newSpectrum, newSpectrum.Length);
        spectrumHistoryQueue.Enqueue(newSpectrum);
        
        // The history keeps the current frame plus up to maxHistorySize - 1 earlier ones, and the
        // average includes the current frame.
        while (spectrumHistoryQueue.Count > maxHistorySize) {
            spectrumHistoryQueue.Dequeue();
        }
        
        // Calculate average over spectrum history
        for (int i = 0; i < spectrumSize; ++i) {
            spectrumAverage[i] = 0;
        }
        
        foreach(var prevSpectrum in spectrumHistoryQueue) {
            for (int i = 0; i < spectrumSize; ++i) {
                spectrumAverage[i] += prevSpectrum[i];
            }
        }
        for (int i = 0; i < spectrumSize; ++i) {
            spectrumAverage[i] /= spectrumHistoryQueue.Count;
        }
        
        // Calculate total spectrum energy.
        // Half this spectrum for calculating slope
        int midAnalysisIndex = startAnalysisIndex + (endAnalysisIndex / 2);
        // Midpoint is start + end / 2, not the average of the two; with 38 and 940 it is 508, so
        // energy is the mean of bins 38 to 507.
        float energy = 0;
        for (int i = startAnalysisIndex; i < midAnalysisIndex; ++i) {
            energy += spectrum[i];
        }
        energy /= midAnalysisIndex - startAnalysisIndex;

        // The slope is the angle, in degrees, of the energy change per second.
        float slope = Mathf.Atan((energy - previousEnergy) / deltaTime) * 180 / Mathf.PI;
        previousEnergy = energy;

        // The silence level is updated before it is used in the comparison below.
        CalculateAverageSilence(energy, slope);
        
        // Loop through relevant frequencies, count number of beats per sample
        var cnt = 0;
        var beats = 0f;
        for(var i = startAnalysisIndex; i < endAnalysisIndex; ++i) {
            // Find the peaks
            if(spectrum[i] > minSpectrumBandIntensity) {
                beats += spectrum[i] / spectrumAverage[i];
                ++cnt;
            }
        }

        // Beats becomes the mean ratio of current to average intensity. If no bin passed, cnt is
        // 0, beats is NaN, and the comparison returns false.
        beats /= cnt;
        
        // beats should be above threshold
        return (beats) >= threshold && energy > averageSilence * averageSilenceThreshold;
        
    }

    /// <summary>
    /// Energies are collected while the slope stays flat. After numSamplesToCount flat frames in a
    /// row, they move into averageQueue, which is capped at averageQueueSize by dropping the
    /// oldest. averageSilence then becomes that queue's mean. A steep frame discards the pending
    /// batch, its own energy included.
    /// </summary>
    private void CalculateAverageSilence(float energy, float slope) {
        energyQueue.Enqueue(energy);
        if (Mathf.Abs(slope) < slopeAngleThreshold) {
            ++numSamplesBelowThreshold;
            if (numSamplesBelowThreshold >= numSamplesToCount) {
                // We have enough samples. Push into Queue
                while (energyQueue.Count > 0) {
                    averageQueue.Enqueue(energyQueue.Dequeue());
                }
                while (averageQueue.Count > averageQueueSize) {
                    averageQueue.Dequeue();
                }

                averageSilence = 0;
                foreach (var e in averageQueue) {
                    averageSilence += e;
                }
                averageSilence /= averageQueue.Count;
                numSamplesBelowThreshold = 0;
            }
        }
        else {
            // The signal is changing b/c its playing beats, so reset what we've counting
            energyQueue.Clear();
            numSamplesBelowThreshold = 0;
        }
    }
}
