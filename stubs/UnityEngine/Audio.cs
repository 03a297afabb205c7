// Stand-in for Unity's audio: AudioClip (interleaved float samples), AudioSource (playback that
// advances with game time, spectrum data, OnAudioFilterRead), AudioListener,
// AudioSettings and FFTWindow. Nothing is heard: a started sound is written to the output.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Only two window shapes exist here; Unity's FFTWindow also has Rectangular, Triangle, Hanning
    /// and Blackman.
    /// </summary>
    public enum FFTWindow { Hamming, BlackmanHarris }

    public sealed class AudioClip : Object
    {
        internal float[] data = new float[0];
        int sampleCount;
        int channelCount;
        int sampleRate;

        AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (name == null) throw new NullReferenceException();
            if (channels <= 0) throw new ArgumentException("Number of channels in created clip must be greater than 0.");
            if (lengthSamples <= 0) throw new ArgumentException("Length of created clip must be larger than 0.");
            if (frequency <= 0) throw new ArgumentException("Frequency in created clip must be greater than 0.");
            return new AudioClip { name = name, sampleCount = lengthSamples, channelCount = channels, sampleRate = frequency, data = new float[(long)lengthSamples * channels] };
        }

        /// <summary>Length in seconds.</summary>
        public float length => sampleCount / (float)sampleRate;

        /// <summary>Length in samples per channel.</summary>
        public int samples => sampleCount;

        public int channels => channelCount;

        public int frequency => sampleRate;

        /// <summary>Reads interleaved samples from a sample offset, wrapping past the end as Unity does.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (offsetSamples < 0 || offsetSamples >= sampleCount) { Debug.LogError("AudioClip.GetData failed; offsetSamples is out of range."); return false; }
            for (long i = 0, j = (long)offsetSamples * channelCount; i < data.Length; i++, j++)
                data[i] = this.data[j % this.data.Length];
            return true;
        }

        /// <summary>Writes interleaved samples at a sample offset, wrapping past the end as Unity does.</summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (offsetSamples < 0 || offsetSamples >= sampleCount) { Debug.LogError("AudioClip.SetData failed; offsetSamples is out of range."); return false; }
            for (long i = 0, j = (long)offsetSamples * channelCount; i < data.Length; i++, j++)
                this.data[j % this.data.Length] = data[i];
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        /// <summary>The playing sound of the source: its clip.</summary>
        internal sealed class Voice
        {
            public AudioClip clip;
            public float delay;
            public double position;   // clip frames
            public double elapsed;    // clip frames played since the start
        }

        AudioClip sourceClip;
        float sourceVolume = 1f;
        float sourcePitch = 1f;
        public bool loop;
        public bool mute;

        [NonSerialized] internal Voice main;
        [NonSerialized] internal bool paused;
        [NonSerialized] double outputClock;

        public AudioClip clip
        {
            get => sourceClip;
            set
            {
                if (ReferenceEquals(sourceClip, value)) return;
                sourceClip = value;
                main = null;
            }
        }

        public float volume
        {
            get => sourceVolume;
            set => sourceVolume = Mathf.Clamp01(value);
        }

        public float pitch
        {
            get => sourcePitch;
            set => sourcePitch = Mathf.Clamp(value, -3f, 3f);
        }

        public bool isPlaying => !paused && main != null;

        public bool playOnAwake { get; set; } = true;

        /// <summary>Plays on awake, as a source does by default.</summary>
        void OnEnable()
        {
            if (sourceClip != null && playOnAwake) Play();
        }

        void OnDisable() => Stop();

        public void Play()
        {
            if (sourceClip == null || !CanPlay()) return;
            if (paused && main != null)
            {
                paused = false;
                return;
            }
            // Play again before any time has passed (playOnAwake, then Play in Awake) is one sound.
            var again = main != null && !paused && ReferenceEquals(main.clip, sourceClip) && main.elapsed == 0 && main.delay <= 0;
            paused = false;
            main = new Voice { clip = sourceClip };
            if (!again) LogStart(main);
            AudioPlayback.Add(this);
        }

        public void PlayDelayed(float delay)
        {
            if (delay <= 0f) { Play(); return; }
            if (sourceClip == null || !CanPlay()) return;
            paused = false;
            main = new Voice { clip = sourceClip, delay = delay };
            AudioPlayback.Add(this);
        }

        public void Pause()
        {
            if (main != null) paused = true;
        }

        public void Stop()
        {
            main = null;
            paused = false;
        }

        /// <summary>The magnitudes of the first samples.Length bins of an FFT of twice as many recent
        /// output samples, windowed with the given window and divided by the FFT length.</summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            if (samples == null) throw new ArgumentNullException(nameof(samples));
            var n = samples.Length;
            if (n < 64 || n > 8192 || (n & (n - 1)) != 0)
            {
                Debug.LogError("GetSpectrumData failed: Length of the array must be a power of two between 64 and 8192.");
                return;
            }
            Array.Clear(samples, 0, n);
            if (!isPlaying || Gain <= 0f) return;
            var recent = new float[2 * n];
            Render(recent, recent.Length, 1, channel, Gain);
            var shape = AudioPlayback.Window(window, recent.Length);
            var windowed = new double[recent.Length];
            for (var i = 0; i < recent.Length; i++) windowed[i] = recent[i] * shape[i];
            var bins = FftSharp.FFT.Forward(windowed);
            for (var i = 0; i < n; i++) samples[i] = (float)(bins[i].Magnitude / recent.Length);
        }

        float Gain => mute ? 0f : sourceVolume;

        bool CanPlay()
        {
            if (isActiveAndEnabled && !gameObject.isAsset) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        void LogStart(Voice voice)
        {
            if (!mute && sourceVolume > 0f) Player.Log("sound: " + voice.clip.name);
        }

        internal IEnumerable<Voice> Voices => main == null ? new Voice[0] : new[] { main };

        /// <summary>Mixes the playing voice's last frames output samples (at the output rate) up to
        /// the playback position into dst: one channel, or all of them interleaved (channel -1).</summary>
        internal void Render(float[] dst, int frames, int channels, int channel, float gain)
        {
            Array.Clear(dst, 0, dst.Length);
            if (paused) return;
            foreach (var v in Voices)
            {
                if (v.elapsed <= 0) continue;
                var step = v.clip.frequency * (double)sourcePitch / AudioSettings.outputSampleRate;
                for (var f = 0; f < frames; f++)
                {
                    var back = (frames - f) * step;
                    if (Math.Abs(back) > v.elapsed + 1e-9) continue;
                    if (channel >= 0) dst[f] += gain * Sample(v, Math.Min(channel, v.clip.channels - 1), v.position - back);
                    else
                        for (var c = 0; c < channels; c++)
                            dst[f * channels + c] += gain * Sample(v, Math.Min(c, v.clip.channels - 1), v.position - back);
                }
            }
        }

        float Sample(Voice v, int channel, double position)
        {
            var count = v.clip.samples;
            if (loop) position = ((position % count) + count) % count;
            else if (position < 0 || position >= count) return 0f;
            var i = (long)Math.Floor(position);
            var frac = (float)(position - i);
            var next = i + 1;
            if (next >= count) next = loop ? 0 : -1;
            var a = v.clip.data[i * v.clip.channels + channel];
            var b = next < 0 ? 0f : v.clip.data[next * v.clip.channels + channel];
            return a + (b - a) * frac;
        }

        /// <summary>Advances the voice by a frame of game time, feeds the filters and drops the
        /// voice when it ended; false when nothing plays any more.</summary>
        internal bool Advance(float delta)
        {
            if (this == null || !isActiveAndEnabled) { Stop(); return false; }
            if (paused) return true;
            var rate = AudioSettings.outputSampleRate;
            var frames = (int)(Math.Floor(outputClock + delta * (double)rate) - Math.Floor(outputClock));
            outputClock += delta * (double)rate;
            foreach (var v in Voices.ToList())
            {
                var playing = delta;
                if (v.delay > 0f)
                {
                    var wait = Math.Min(v.delay, playing);
                    v.delay -= wait;
                    playing -= wait;
                    if (v.delay > 0f) continue;
                    LogStart(v);
                }
                // The position advances by the scaled frame time, so Time.timeScale changes
                // playback speed here; in Unity playback follows the audio clock whatever
                // timeScale is.
                var step = playing * (double)v.clip.frequency * sourcePitch;
                v.position += step;
                v.elapsed += Math.Abs(step);
                if (loop && v.clip.samples > 0) v.position = ((v.position % v.clip.samples) + v.clip.samples) % v.clip.samples;
            }
            if (frames > 0) Filter(frames);
            if (main != null && !loop && (main.position >= main.clip.samples || main.position < 0)) main = null;
            return main != null;
        }

        /// <summary>Calls OnAudioFilterRead on this object's behaviours with the frames played,
        /// interleaved in the clip's channels, before the volume, as Unity's filter chain does.</summary>
        void Filter(int frames)
        {
            var filters = gameObject.GetComponents<MonoBehaviour>()
                .Select(b => (b, m: AudioPlayback.FilterMethod(b.GetType())))
                .Where(f => f.m != null && f.b.isActiveAndEnabled).ToList();
            if (filters.Count == 0) return;
            // The channel count passed to the filters is the clip's, or 1 when no voice plays;
            // Unity passes the output's channel count and calls OnAudioFilterRead on the audio
            // thread in fixed blocks, not once per frame.
            var channels = main?.clip.channels ?? 1;
            var data = new float[frames * channels];
            foreach (var (behaviour, method) in filters)
            {
                // Each filter gets a fresh render of the voice, so one filter's changes neither
                // reach the next filter nor the sound; Unity chains the filters and plays what the
                // last one leaves in the buffer.
                Render(data, frames, channels, -1, 1f);
                Messages.Invoke(behaviour, method, new object[] { data, channels });
            }
        }

        internal void Clear()
        {
            Stop();
            outputClock = 0;
        }
    }

    public sealed class AudioListener : Behaviour
    {
        static float listenerVolume = 1f;

        /// <summary>The master volume (it scales nothing that the scripts can read).</summary>
        public static float volume
        {
            get => listenerVolume;
            set
            {
                AudioPlayback.Hook();
                listenerVolume = Mathf.Clamp01(value);
            }
        }

        internal static void Reset() => listenerVolume = 1f;
    }

    public static class AudioSettings
    {
        /// <summary>
        /// A fixed 44100 here; in Unity the value comes from the audio output configuration and can
        /// differ, for example 48000.
        /// </summary>
        public static int outputSampleRate => 44100;
    }

    /// <summary>The stand-in player's audio: advances the microphone and the playing sources every frame.</summary>
    internal static class AudioPlayback
    {
        static readonly List<AudioSource> sources = new List<AudioSource>();
        static readonly Dictionary<Type, MethodInfo> filterMethods = new Dictionary<Type, MethodInfo>();
        static readonly Dictionary<(FFTWindow, int), double[]> windows = new Dictionary<(FFTWindow, int), double[]>();
        static bool hooked;

        static AudioPlayback() => Player.ResetHooks += Reset;

        internal static void Hook()
        {
            if (hooked) return;
            hooked = true;
            Player.Tick += Tick;
        }

        internal static void Add(AudioSource source)
        {
            Hook();
            if (!sources.Contains(source)) sources.Add(source);
        }

        static void Tick(float delta, float unscaledDelta)
        {
            Microphone.Tick(unscaledDelta);
            foreach (var source in sources.ToList())
                if (!source.Advance(delta)) sources.Remove(source);
        }

        static void Reset()
        {
            foreach (var source in sources) source.Clear();
            sources.Clear();
            AudioListener.Reset();
            Microphone.Reset();
        }

        internal static MethodInfo FilterMethod(Type type)
        {
            if (filterMethods.TryGetValue(type, out var found)) return found;
            for (var t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethod("OnAudioFilterRead", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, new[] { typeof(float[]), typeof(int) }, null);
            return filterMethods[type] = found;
        }

        internal static double[] Window(FFTWindow window, int size)
        {
            if (windows.TryGetValue((window, size), out var shape)) return shape;
            FftSharp.IWindow maker = window == FFTWindow.Hamming ? new FftSharp.Windows.Hamming() : new BlackmanHarris();
            return windows[(window, size)] = maker.Create(size);
        }

        /// <summary>The 4-term Blackman-Harris window, which FftSharp does not ship.</summary>
        sealed class BlackmanHarris : FftSharp.Window
        {
            public override string Name => "Blackman-Harris";
            public override string Description => "4-term Blackman-Harris window";
            public override bool IsSymmetric => true;

            public override double[] Create(int size, bool normalize = false)
            {
                var w = new double[size];
                for (var i = 0; i < size; i++)
                {
                    var x = 2 * Math.PI * i / (size - 1);
                    w[i] = 0.35875 - 0.48829 * Math.Cos(x) + 0.14128 * Math.Cos(2 * x) - 0.01168 * Math.Cos(3 * x);
                }
                if (normalize)
                {
                    var sum = w.Sum();
                    for (var i = 0; i < size; i++) w[i] /= sum;
                }
                return w;
            }
        }
    }
}
