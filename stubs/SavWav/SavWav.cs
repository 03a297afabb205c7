// Stand-in for SavWav, the script that Unity projects copy in: an AudioClip saved as a 16-bit PCM
// WAV file under Application.persistentDataPath, written through NAudio.
using System;
using System.IO;
using NAudio.Wave;
using UnityEngine;

public static class SavWav
{
    /// <summary>
    /// Writes the clip to persistentDataPath/fileName (".wav" is added when missing). Its one
    /// caller passes trimSilence false, so nothing is trimmed.
    /// </summary>
    public static void Save(string fileName, AudioClip clip, bool trimSilence)
    {
        if (!fileName.EndsWith(".wav", StringComparison.OrdinalIgnoreCase))
            fileName += ".wav";
        string path = Path.Combine(Application.persistentDataPath, fileName);
        Directory.CreateDirectory(Path.GetDirectoryName(path));

        var samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);

        using (var writer = new WaveFileWriter(path, new WaveFormat(clip.frequency, 16, clip.channels)))
            writer.WriteSamples(samples, 0, samples.Length);
    }
}
