// Stand-in for DOTween: TweenExtensions, the control of a created tween (Play, Pause, Restart,
// Rewind, Goto, Complete, Kill), its elapsed time and WaitForCompletion. A killed tween answers 0,
// as DOTween's do.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && !t.isComplete) t.isPlaying = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.active) t.isPlaying = false;
            return t;
        }

        /// <summary>Back to the start (before the delay) and playing.</summary>
        public static void Restart(this Tween t)
        {
            if (t == null || !t.active) return;
            t.DoRewind(true);
            t.isPlaying = true;
        }

        /// <summary>Back to the start, paused, without callbacks.</summary>
        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (t != null) t.DoRewind(includeDelay);
        }

        /// <summary>Sends the tween to a time (across its loops, without the delay).</summary>
        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (t != null) t.DoGoto(to, andPlay);
        }

        /// <summary>Sends the tween to its end, firing its OnComplete; withCallbacks also fires a
        /// sequence's inserted callbacks on the way.</summary>
        public static void Complete(this Tween t, bool withCallbacks = false)
        {
            if (t != null) t.DoComplete(withCallbacks);
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete) t.DoComplete(false);
            t.DoKill();
        }

        public static float Elapsed(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active) return 0f;
            return includeLoops ? t.fullPosition : t.LoopPosition(t.fullPosition, out _);
        }

        /// <summary>For a coroutine's yield: a coroutine that waits until the tween completes or is killed.</summary>
        public static YieldInstruction WaitForCompletion(this Tween t)
        {
            if (t == null || !t.active) return null;
            return TweenManager.WaitForCompletion(t);
        }
    }
}
