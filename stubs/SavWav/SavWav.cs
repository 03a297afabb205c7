using System;
using System.IO;
using NAudio.Wave;
using UnityEngine;

/// <summary>
/// Saves an AudioClip as a 16-bit PCM WAV file under the data folder.
/// </summary>
public static class SavWav
{
    // Samples closer to zero than this count as silence when trimming.
    private const float SilenceLevel = 0.001f;

    /// <summary>
    /// Writes the clip to persistentDataPath/fileName (".wav" is added when missing); with
    /// trimSilence, the silence before the first and after the last sound is left out.
    /// </summary>
    public static void Save(string fileName, AudioClip clip, bool trimSilence)
    {
        if (!fileName.EndsWith(".wav", StringComparison.OrdinalIgnoreCase))
            fileName += ".wav";
        string path = Path.Combine(Application.persistentDataPath, fileName);
        Directory.CreateDirectory(Path.GetDirectoryName(path));

        var samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);

        int start = 0, end = samples.Length;
        if (trimSilence)
        {
            while (start < end && Math.Abs(samples[start]) < SilenceLevel) start++;
            while (end > start && Math.Abs(samples[end - 1]) < SilenceLevel) end--;
            // Whole frames only, so that the channels stay in step.
            start -= start % clip.channels;
            end += (clip.channels - end % clip.channels) % clip.channels;
        }

        using (var writer = new WaveFileWriter(path, new WaveFormat(clip.frequency, 16, clip.channels)))
            writer.WriteSamples(samples, start, end - start);
    }
}
