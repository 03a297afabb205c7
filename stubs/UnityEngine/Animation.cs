// Stand-in for Unity's Animator and legacy Animation: states played by name whose normalized time
// advances with game time and speed; parameters kept. No clips exist: the host may give a state the
// animation events that its clip would hold.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal string name;

        public int fullPathHash => Animator.StringToHash("Base Layer." + name);
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    /// <summary>An Animator whose states are names with a length (the host may define them; an
    /// unknown name plays as a one-second state).</summary>
    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, AnimationClip> states = new Dictionary<string, AnimationClip>();
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly List<(string state, float normalizedTime, string function)> events = new List<(string, float, string)>();
        readonly List<(string state, float time, Vector2 position)> keys = new List<(string, float, Vector2)>();
        string defaultState = "Default";
        [NonSerialized] string current;
        [NonSerialized] float currentTime;

        public float speed { get; set; } = 1f;

        /// <summary>The host's side: a state of the controller, with its clip's length.</summary>
        public void DefineState(string stateName, float length, bool isDefault = false)
        {
            states[stateName] = new AnimationClip { name = stateName, length = length };
            if (isDefault || states.Count == 1) defaultState = stateName;
        }

        /// <summary>The host's side: an animation event of a looping state's clip, which calls the function
        /// on the animator's object each time the state's time passes that point of a cycle.</summary>
        public void DefineEvent(string stateName, float normalizedTime, string function)
            => events.Add((stateName, normalizedTime, function));

        /// <summary>The host's side: a key of a state's clip that puts the animator's RectTransform at that anchored
        /// position that many seconds into a cycle (keys in time order); between keys it moves in a straight line.</summary>
        public void DefineKey(string stateName, float time, Vector2 anchoredPosition)
            => keys.Add((stateName, time, anchoredPosition));

        /// <summary>The name of the playing state.</summary>
        public string CurrentStateName => current ?? defaultState;

        AnimationClip Clip(string stateName)
        {
            if (!states.TryGetValue(stateName, out var clip))
                states[stateName] = clip = new AnimationClip { name = stateName, length = 1f };
            return clip;
        }

        void OnDisable()
        {
            current = null;
            currentTime = 0;
        }

        public static int StringToHash(string name)
        {
            unchecked
            {
                var hash = 2166136261;
                foreach (var b in Encoding.UTF8.GetBytes(name)) hash = (hash ^ b) * 16777619;
                return (int)hash;
            }
        }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (stateName.StartsWith("Base Layer.")) stateName = stateName.Substring(11);
            var restart = stateName != CurrentStateName;
            current = stateName;
            var length = Clip(stateName).length;
            if (!float.IsNegativeInfinity(normalizedTime)) currentTime = normalizedTime * length;
            else if (restart) currentTime = 0;
        }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            var stateName = states.Keys.Append(CurrentStateName)
                .FirstOrDefault(s => StringToHash(s) == stateNameHash || StringToHash("Base Layer." + s) == stateNameHash);
            if (stateName == null) Debug.LogWarning("Animator.GotoState: State could not be found");
            else Play(stateName, layer, normalizedTime);
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName);

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset)
            => Play(stateName, layer, normalizedTimeOffset);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
            => new AnimatorStateInfo { name = CurrentStateName };

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new[] { new AnimatorClipInfo { clip = Clip(CurrentStateName) } };

        /// <summary>Advances the playing state by deltaTime seconds times speed.</summary>
        public void Update(float deltaTime)
        {
            var from = currentTime;
            currentTime += deltaTime * speed;
            if (events.Count == 0 && keys.Count == 0) return;
            var state = CurrentStateName;
            var length = Clip(state).length;
            var time = currentTime % length;
            var previous = keys.LastOrDefault(k => k.state == state && k.time <= time);
            var next = keys.FirstOrDefault(k => k.state == state && k.time > time);
            if (previous.state != null && transform is RectTransform rect)
                rect.anchoredPosition = next.state == null ? previous.position : Vector2.Lerp(previous.position, next.position, (time - previous.time) / (next.time - previous.time));
            foreach (var (eventState, at, function) in events)
            {
                if (eventState != state) continue;
                var passes = (int)(Math.Floor(currentTime / length - at) - Math.Floor(from / length - at));
                for (var i = 0; i < passes && CurrentStateName == state; i++) gameObject.SendMessage(function);
            }
        }

        public void SetBool(string name, bool value) => parameters[name] = value;

        internal static void AdvanceAll(float deltaTime)
        {
            foreach (var a in StandIn.Player.Behaviours.OfType<Animator>().ToList())
                if (a.isActiveAndEnabled) a.Update(deltaTime);
        }
    }

    [Serializable]
    public sealed class AnimationState
    {
        AnimationState() { }

        internal AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
        }

        public AnimationClip clip { get; private set; }
        public string name { get; private set; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float length => clip.length;
        public float normalizedTime
        {
            get => length > 0 ? time / length : 0f;
            set => time = value * length;
        }
    }

    /// <summary>The legacy Animation component: its states advance while playing and stop at their
    /// end unless they loop.</summary>
    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> states = new List<AnimationState>();

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name] => states.FirstOrDefault(s => s.name == name);

        /// <summary>Adds a clip under a name; the first one is the default clip.</summary>
        public void AddClip(AnimationClip clip, string newName)
        {
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState(clip, newName));
            if (this.clip == null) this.clip = clip;
        }

        public IEnumerator GetEnumerator() => states.ToList().GetEnumerator();

        void OnEnable()
        {
            if (playAutomatically && clip != null) Play();
        }

        public bool Play() => clip != null && Play(states.FirstOrDefault(s => s.clip == clip)?.name ?? clip.name);

        public bool Play(string animation)
        {
            var state = this[animation];
            if (state == null)
            {
                if (clip == null || clip.name != animation) return false;
                AddClip(clip, animation);
                state = this[animation];
            }
            foreach (var s in states) s.enabled = s == state;
            return true;
        }

        public bool IsPlaying(string name) => this[name]?.enabled ?? false;

        void Advance(float deltaTime)
        {
            foreach (var s in states.Where(s => s.enabled))
            {
                s.time += deltaTime * s.speed;
                var mode = s.clip.wrapMode == WrapMode.Default ? wrapMode : s.clip.wrapMode;
                if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) continue;
                if ((s.speed >= 0 && s.time >= s.length) || (s.speed < 0 && s.time <= 0))
                {
                    s.time = s.speed >= 0 ? s.length : 0;
                    s.enabled = false;
                }
            }
        }

        internal static void AdvanceAll(float deltaTime)
        {
            foreach (var a in StandIn.Player.Behaviours.OfType<Animation>().ToList())
                if (a.isActiveAndEnabled) a.Advance(deltaTime);
        }
    }
}
