// Stand-in for UnityEngine.Microphone: one device whose input is the WAV file that the setting
// GAME_MICROPHONE_WAV names (silence when unset), recorded into the clip that Start returns as
// game time passes.
using System;
using System.Collections.Generic;
using System.IO;
using NAudio.Wave;

namespace UnityEngine
{
    /// <summary>
    /// Unity's GetDeviceCaps is not offered by this stub.
    /// </summary>
    public static class Microphone
    {
        const string DeviceName = "Stand-in Microphone";

        static AudioClip recording;
        static bool looping;
        static float[] input;       // the WAV, mono, at the recording's frequency
        static long inputPosition;
        static int writePosition;
        static double clock;
        static long written;

        public static string[] devices => new[] { DeviceName };

        /// <summary>Starts recording into a new clip of lengthSec seconds of mono samples.</summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            if (!IsDevice(deviceName))
            {
                Debug.LogError("Couldn't acquire device ID for device name " + deviceName);
                return null;
            }
            if (lengthSec <= 0 || lengthSec > 3600) { Debug.LogError("Length of recording must be greater than zero seconds and less than an hour."); return null; }
            if (frequency <= 0) { Debug.LogError("Frequency of recording must be greater than zero."); return null; }
            AudioPlayback.Hook();
            recording = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            looping = loop;
            input = ReadInput(Environment.GetEnvironmentVariable("GAME_MICROPHONE_WAV"), frequency);
            inputPosition = 0;
            writePosition = 0;
            clock = 0;
            written = 0;
            return recording;
        }

        public static void End(string deviceName)
        {
            if (IsDevice(deviceName)) recording = null;
        }

        public static bool IsRecording(string deviceName) => IsDevice(deviceName) && recording != null;

        /// <summary>The next sample the recording writes, or 0 when not recording.</summary>
        public static int GetPosition(string deviceName) => IsRecording(deviceName) ? writePosition : 0;

        static bool IsDevice(string deviceName) => string.IsNullOrEmpty(deviceName) || deviceName == DeviceName;

        /// <summary>Records the samples of the game time that passed this frame.</summary>
        internal static void Tick(float seconds)
        {
            if (recording == null) return;
            clock += seconds * (double)recording.frequency;
            var count = (long)clock - written;
            written += count;
            var data = recording.data;
            for (long i = 0; i < count; i++)
            {
                // Samples come from the WAV, not from a live device. Once the WAV runs out, the
                // rest of the clip is silence. A looping recording wraps the clip but does not
                // restart the WAV, because inputPosition is never reset there.
                data[writePosition] = input != null && inputPosition < input.Length ? input[inputPosition] : 0f;
                inputPosition++;
                if (++writePosition < data.Length) continue;
                writePosition = 0;
                if (looping) continue;
                recording = null;
                return;
            }
        }

        internal static void Reset()
        {
            recording = null;
            input = null;
        }

        /// <summary>The WAV file mixed to mono and resampled to the frequency by linear interpolation.</summary>
        static float[] ReadInput(string path, int frequency)
        {
            if (string.IsNullOrEmpty(path)) return null;
            try
            {
                using (var reader = new WaveFileReader(path))
                {
                    var provider = reader.ToSampleProvider();
                    var channels = provider.WaveFormat.Channels;
                    var mono = new List<float>();
                    var buffer = new float[4096 * channels];
                    int read;
                    while ((read = provider.Read(buffer.AsSpan())) > 0)
                        for (var i = 0; i + channels <= read; i += channels)
                        {
                            var sum = 0f;
                            for (var c = 0; c < channels; c++) sum += buffer[i + c];
                            mono.Add(sum / channels);
                        }
                    var ratio = provider.WaveFormat.SampleRate / (double)frequency;
                    if (mono.Count == 0) return null;
                    var result = new float[(long)((mono.Count - 1) / ratio) + 1];
                    for (long i = 0; i < result.Length; i++)
                    {
                        var at = i * ratio;
                        var j = (int)at;
                        var next = Math.Min(j + 1, mono.Count - 1);
                        result[i] = mono[j] + (mono[next] - mono[j]) * (float)(at - j);
                    }
                    return result;
                }
            }
            catch (Exception e) when (e is IOException || e is FormatException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                Debug.LogError("Stand-in microphone: cannot read GAME_MICROPHONE_WAV '" + path + "': " + e.Message);
                return null;
            }
        }
    }
}
