// Stand-in for UnityEngine.ParticleSystem: the play state and the emission rate are kept;
// nothing is simulated or drawn.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                constantMin = constantMax = constant;
            }

            public float constantMin { get; set; }
            public float constantMax { get; set; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        internal MinMaxCurve rateOverTime = 10f;
        internal bool playOnAwake = true;
        [NonSerialized] bool playing;

        public EmissionModule emission => new EmissionModule(this);

        void Awake()
        {
            if (playOnAwake) Play();
        }

        /// <summary>Plays the system and the systems under it.</summary>
        public void Play()
        {
            foreach (var p in GetComponentsInChildren<ParticleSystem>()) p.playing = true;
        }

        /// <summary>Stops the system and the systems under it.</summary>
        public void Stop()
        {
            foreach (var p in GetComponentsInChildren<ParticleSystem>()) p.playing = false;
        }

        /// <summary>Freezes the system and the systems under it.</summary>
        public void Pause() => Stop();

        public void Emit(int count) { }

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) => this.system = system;

            public MinMaxCurve rateOverTime
            {
                get => system.rateOverTime;
                set => system.rateOverTime = value;
            }
        }
    }
}
