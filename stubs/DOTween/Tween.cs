// Stand-in for DOTween: the tween base types (Tween, Tweener, the typed tweener core and its value
// plugs), the TweenCallback delegate and LoopType. A tween's state is its position in time across
// all its loops; moving it renders the value (or, for a Sequence, the nested tweens).
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo, Incremental }

    /// <summary>How a move through time happens: which callbacks it may fire.</summary>
    internal enum UpdateMode
    {
        /// <summary>A frame's update: every callback, a sequence's inserted ones included.</summary>
        Update,
        /// <summary>A jump (Goto, Complete): the tweens' own callbacks, not a sequence's inserted ones.</summary>
        Goto,
        /// <summary>Complete(withCallbacks: true): like an update, straight to the end.</summary>
        CompleteWithCallbacks,
        /// <summary>Rewind and Restart: no callbacks at all.</summary>
        Silent
    }

    public abstract class Tween
    {
        public object target;
        public TweenCallback onComplete;
        public TweenCallback onKill;

        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal float delay;
        internal float elapsedDelay;
        internal Ease ease = Ease.OutQuad;
        internal bool isRelative;
        internal bool autoKill = true;
        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool startupDone;
        internal bool failed;
        /// <summary>Time reached, across all loops, not counting the delay.</summary>
        internal float fullPosition;
        internal int createdFrame;
        internal Sequence sequenceParent;
        /// <summary>Where a nested tween starts inside its sequence.</summary>
        internal float sequencedPosition;

        internal bool Infinite => loops < 0;

        internal float FullDuration => Infinite ? float.PositiveInfinity : duration * loops;

        /// <summary>The loop that holds a time position, and the position inside that loop.</summary>
        internal float LoopPosition(float full, out int loop)
        {
            if (!Infinite && full >= FullDuration)
            {
                loop = Math.Max(0, loops - 1);
                return duration;
            }
            if (duration <= 0)
            {
                loop = 0;
                return 0;
            }
            loop = (int)Math.Floor(full / duration);
            return Math.Min(duration, full - loop * duration);
        }

        internal bool IsBackwardLoop(int loop) => loopType == LoopType.Yoyo && loop % 2 == 1;

        /// <summary>First move: a tweener reads its start value here.</summary>
        internal abstract void Startup();

        /// <summary>Applies the state at <paramref name="to"/>, coming from <paramref name="from"/>.</summary>
        internal abstract void Render(float from, float to, UpdateMode mode);

        internal void Advance(float deltaTime)
        {
            if (elapsedDelay < delay)
            {
                elapsedDelay += deltaTime;
                if (elapsedDelay < delay) return;
                deltaTime = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            MoveTo(fullPosition + deltaTime, UpdateMode.Update);
        }

        internal void MoveTo(float to, UpdateMode mode)
        {
            if (!active) return;
            if (!startupDone)
            {
                startupDone = true;
                Startup();
            }
            var own = mode != UpdateMode.Silent;
            to = Math.Max(0f, Infinite ? to : Math.Min(to, FullDuration));
            var from = fullPosition;
            var wasComplete = isComplete;
            fullPosition = to;
            isComplete = !Infinite && to >= FullDuration;
            Render(from, to, mode);
            if (own && active && isComplete && !wasComplete) Fire(onComplete);
        }

        internal void DoComplete(bool withCallbacks)
        {
            if (!active || isComplete || Infinite) return;
            elapsedDelay = delay;
            MoveTo(FullDuration, withCallbacks ? UpdateMode.CompleteWithCallbacks : UpdateMode.Goto);
            isPlaying = false;
            if (autoKill && sequenceParent == null) DoKill();
        }

        internal void DoGoto(float to, bool andPlay)
        {
            if (!active) return;
            elapsedDelay = delay;
            MoveTo(to, UpdateMode.Goto);
            isPlaying = andPlay && !isComplete;
            if (isComplete && autoKill && sequenceParent == null) DoKill();
        }

        internal void DoRewind(bool includeDelay)
        {
            if (!active) return;
            MoveTo(0, UpdateMode.Silent);
            isComplete = false;
            isPlaying = false;
            elapsedDelay = includeDelay ? 0 : delay;
        }

        internal void DoKill()
        {
            if (!active) return;
            active = false;
            isPlaying = false;
            TweenManager.Remove(this);
            if (this is Sequence s) s.KillChildren();
            Fire(onKill);
        }

        /// <summary>Calls a callback; what it throws is logged and does not stop the engine.</summary>
        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void SetFrom();

        internal override void Render(float from, float to, UpdateMode mode)
        {
            var position = LoopPosition(to, out var loop);
            var t = duration <= 0 ? 1f : position / duration;
            if (IsBackwardLoop(loop)) t = 1f - t;
            Apply(EaseCurves.Evaluate(ease, t), loopType == LoopType.Incremental ? loop : 0);
        }

        internal abstract void Apply(float eased, int increments);
    }

    /// <summary>The arithmetic a tweened value type needs.</summary>
    internal abstract class Plug<T>
    {
        public abstract T Add(T a, T b);
        public abstract T Sub(T a, T b);
        public abstract T Scale(T a, float t);
        public virtual T Snap(T a) => a;
    }

    internal static class Plugs
    {
        internal static readonly Plug<float> Float = new FloatPlug();
        internal static readonly Plug<Vector2> Vector2 = new Vector2Plug();
        internal static readonly Plug<Vector3> Vector3 = new Vector3Plug();
        internal static readonly Plug<Color> Color = new ColorPlug();

        sealed class FloatPlug : Plug<float>
        {
            public override float Add(float a, float b) => a + b;
            public override float Sub(float a, float b) => a - b;
            public override float Scale(float a, float t) => a * t;
            public override float Snap(float a) => Mathf.Round(a);
        }

        sealed class Vector2Plug : Plug<Vector2>
        {
            public override Vector2 Add(Vector2 a, Vector2 b) => a + b;
            public override Vector2 Sub(Vector2 a, Vector2 b) => a - b;
            public override Vector2 Scale(Vector2 a, float t) => a * t;
        }

        sealed class Vector3Plug : Plug<Vector3>
        {
            public override Vector3 Add(Vector3 a, Vector3 b) => a + b;
            public override Vector3 Sub(Vector3 a, Vector3 b) => a - b;
            public override Vector3 Scale(Vector3 a, float t) => a * t;
        }

        sealed class ColorPlug : Plug<Color>
        {
            public override Color Add(Color a, Color b) => a + b;
            public override Color Sub(Color a, Color b) => a - b;
            public override Color Scale(Color a, float t) => a * t;
        }
    }

    /// <summary>A tweener of one value reached through a getter and a setter.</summary>
    internal sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Plug<T> plug;
        T startValue;
        T endValue;
        T changeValue;
        bool isFrom;
        internal bool snapping;
        /// <summary>Runs before the start value is read (a rotation remembers where it starts).</summary>
        internal Action onStartup;
        /// <summary>Adjusts the end value from the start value (a rotation's shortest way).</summary>
        internal Func<T, T, T> adjustEnd;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Plug<T> plug)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = Math.Max(0f, duration);
            this.plug = plug;
        }

        internal override void Startup()
        {
            if (isFrom) return;
            onStartup?.Invoke();
            try
            {
                startValue = getter();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                failed = true;
                return;
            }
            if (isRelative) endValue = plug.Add(startValue, endValue);
            else if (adjustEnd != null) endValue = adjustEnd(startValue, endValue);
            changeValue = plug.Sub(endValue, startValue);
        }

        /// <summary>From(): the current value becomes the end, the given one the start, at once.</summary>
        internal override void SetFrom()
        {
            if (startupDone) return;
            startupDone = true;
            isFrom = true;
            onStartup?.Invoke();
            T current;
            try
            {
                current = getter();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                failed = true;
                return;
            }
            startValue = isRelative ? plug.Add(current, endValue) : endValue;
            endValue = current;
            changeValue = plug.Sub(endValue, startValue);
            Apply(0f, 0);
        }

        internal override void Apply(float eased, int increments)
        {
            if (failed) return;
            var value = plug.Add(startValue, plug.Scale(changeValue, increments + eased));
            if (snapping) value = plug.Snap(value);
            try
            {
                setter(value);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                failed = true;
            }
        }
    }
}
