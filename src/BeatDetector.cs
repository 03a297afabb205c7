/*
 * Detects beats from sound energy. Each call to HasBeat sums the squared spectrum bins of the
 * audio source. It compares that sum with the mean of earlier frames kept in a ring buffer, scaled
 * by a factor that shrinks as their variance grows. The current energy is stored after the
 * comparison, so it is only ever judged against past frames.
 */
using System;
using UnityEngine;

public class BeatDetector
{
    private AudioSource audioSource;
    private float[] spectrum;
    private float[] localEnergyBuffer;
    private int localEnergyBufferIndex;

    public BeatDetector(AudioSource audioSource)
    {
        this.audioSource = audioSource;
        spectrum = new float[1024];
        // The history defaults to 43 frames; SetHistorySize replaces the buffer, and Reset zeroes
        // it without changing its size.
        localEnergyBuffer = new float[43];
        localEnergyBufferIndex = 0;
    }

    public void Reset()
    {
        Array.Clear(localEnergyBuffer, 0, localEnergyBuffer.Length);
        localEnergyBufferIndex = 0;
    }

    public void SetHistorySize(int size)
    {
        localEnergyBuffer = new float[size];
        localEnergyBufferIndex = 0;
    }

    public bool HasBeat()
    {
        // This reads 1024 bins from channel 0 with a Hamming window.
        audioSource.GetSpectrumData(spectrum, 0, FFTWindow.Hamming);

        var localEnergyAverage = calculateLocalEnergyAverage(localEnergyBuffer);
        var localEnergyVariance = calculateLocalEnergyVariance(localEnergyBuffer, localEnergyAverage);
        var sensitivity = calculateSensitivity(localEnergyVariance);
        var instantEnergy = calculateInstantEnergy(spectrum);

        localEnergyBuffer[localEnergyBufferIndex] = instantEnergy;
        // The index wraps, so the buffer overwrites its oldest entry.
        localEnergyBufferIndex = (localEnergyBufferIndex+1) % localEnergyBuffer.Length;

        // While the history is still all zeros the average is 0, so any nonzero energy counts as a
        // beat.
        return instantEnergy > sensitivity * localEnergyAverage;
    }

    private float calculateLocalEnergyAverage(float[] localEnergyBuffer)
    {
        var localEnergyAverage = 0f;
        for (var i = 0; i < localEnergyBuffer.Length; ++i)
        {
            localEnergyAverage += localEnergyBuffer[i];
        }

        return localEnergyAverage / localEnergyBuffer.Length;
    }

    private float calculateLocalEnergyVariance(float[] localEnergyBuffer, float avg)
    {
        var variance = 0f;
        for (var i = 0; i < localEnergyBuffer.Length; ++i)
        {
            var y = localEnergyBuffer[i] - avg;
            variance += y * y;
        }

        return variance / localEnergyBuffer.Length;
    }

    private float calculateSensitivity(float variance)
    {
        // The factor falls linearly with variance: 0 gives about 1.514, and 200 gives 1.514 -
        // 0.514 = 1.0.
        return -0.0025714f * variance + 1.5142857f;
    }

    private float calculateInstantEnergy(float[] spectrum)
    {
        var instantEnergy = 0.0f;
        for(var i = 0; i < spectrum.Length; ++i)
        {
            instantEnergy += spectrum[i] * spectrum[i];
        }
        return instantEnergy;
    }
}
