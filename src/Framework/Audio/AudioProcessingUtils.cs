using UnityEngine;

/// <summary>
/// Spectrum helpers for the microphone analysis: one spectrum array for each of two channels.
/// </summary>
public static class AudioProcessingUtils
{
    public static void CreateStereoArrays(ref float[] channel0, ref float[] channel1, int size)
    {
        channel0 = new float[size];
        channel1 = new float[size];
    }

    /// <summary>Fills each array with the source's spectrum of its channel.</summary>
    public static void FillSpectrum(AudioSource source, float[] channel0, float[] channel1, FFTWindow window)
    {
        source.GetSpectrumData(channel0, 0, window);
        source.GetSpectrumData(channel1, 1, window);
    }
}
