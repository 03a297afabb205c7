// Stand-in for DOTween: the DOTween static class (Init, Sequence, Kill, Complete), the tween
// manager that the stand-in player's frame drives, and the hidden [DOTween] object.
using System.Collections;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.StandIn;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>The component of the hidden [DOTween] object: it runs WaitForCompletion's coroutines.</summary>
    public sealed class DOTweenComponent : MonoBehaviour
    {
    }
}

namespace DG.Tweening
{
    public static class DOTween
    {
        public static void Init() => TweenManager.EnsureHooked();

        public static Sequence Sequence()
        {
            var s = new Sequence();
            TweenManager.Add(s);
            return s;
        }

        /// <summary>Kills the tweens whose target is the given object; returns how many.</summary>
        public static int Kill(object target)
        {
            var count = 0;
            foreach (var t in TweenManager.Find(target))
            {
                t.DoKill();
                count++;
            }
            return count;
        }

        /// <summary>Completes the tweens whose target is the given object; returns how many.</summary>
        public static int Complete(object target)
        {
            var count = 0;
            foreach (var t in TweenManager.Find(target))
            {
                if (t.isComplete || t.Infinite) continue;
                t.DoComplete(false);
                count++;
            }
            return count;
        }
    }

    /// <summary>Keeps the running top-level tweens (nested ones belong to their sequence) and advances
    /// them once a frame, after Update and the coroutines.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;
        static DOTweenComponent component;

        static TweenManager()
        {
            Player.ResetHooks += OnReset;
        }

        internal static void EnsureHooked()
        {
            if (hooked) return;
            hooked = true;
            Player.Tick += Tick;
        }

        internal static Tweener Create<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Plug<T> plug, object target, bool snapping = false)
        {
            var t = new TweenerCore<T>(getter, setter, endValue, duration, plug) { target = target, snapping = snapping };
            Add(t);
            return t;
        }

        internal static void Add(Tween t)
        {
            EnsureHooked();
            t.createdFrame = Time.frameCount;
            tweens.Add(t);
        }

        internal static void Remove(Tween t) => tweens.Remove(t);

        /// <summary>The live top-level tweens whose target is the given object.</summary>
        internal static List<Tween> Find(object target)
        {
            var found = new List<Tween>();
            if (target == null) return found;
            foreach (var t in tweens)
                if (t.active && ReferenceEquals(t.target, target))
                    found.Add(t);
            return found;
        }

        static void Tick(float deltaTime, float unscaledDeltaTime)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.sequenceParent != null) continue;
                if (t.target is UnityEngine.Object o && o == null)
                {
                    t.DoKill();
                    continue;
                }
                if (!t.isPlaying || t.createdFrame == Time.frameCount) continue;
                t.Advance(deltaTime);
                if (!t.active) continue;
                if (t.failed) t.DoKill();
                else if (t.isComplete)
                {
                    t.isPlaying = false;
                    if (t.autoKill) t.DoKill();
                }
            }
        }

        static void OnReset()
        {
            foreach (var t in tweens)
            {
                t.active = false;
                t.isPlaying = false;
            }
            tweens.Clear();
            component = null;
        }

        /// <summary>Waits in a coroutine on the hidden [DOTween] object until the tween completes or dies.</summary>
        internal static YieldInstruction WaitForCompletion(Tween t)
        {
            if (component == null)
            {
                var holder = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(holder);
                component = holder.AddComponent<DOTweenComponent>();
            }
            return component.StartCoroutine(WaitRoutine(t));
        }

        static IEnumerator WaitRoutine(Tween t)
        {
            while (t.active && !t.isComplete) yield return null;
        }
    }
}
