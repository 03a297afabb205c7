// Stand-in for DOTween: Sequence, a tween that owns nested tweens, callbacks and intervals laid
// out on its own timeline; its duration is where the last of them ends.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float time;
            public Tween tween;
            public TweenCallback callback;
        }

        /// <summary>Sorted by start time; items with the same start keep the order they were added in.</summary>
        readonly List<Item> items = new List<Item>();
        float lastInsertPosition;
        bool rendered;
        float renderedPosition;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        void AddItem(Item item)
        {
            var index = items.Count;
            while (index > 0 && items[index - 1].time > item.time) index--;
            items.Insert(index, item);
        }

        internal void DoInsert(float at, Tween t)
        {
            lastInsertPosition = at;
            if (t == null || !t.active || t.sequenceParent != null || t == this) return;
            TweenManager.Remove(t);
            t.sequenceParent = this;
            // An infinite nested tween is quietly cut to one loop here, while DOTween does the
            // same but also logs a warning.
            if (t.loops < 0) t.loops = 1;
            t.autoKill = false;
            t.sequencedPosition = at + t.delay;
            t.delay = t.elapsedDelay = 0;
            AddItem(new Item { time = t.sequencedPosition, tween = t });
            duration = Math.Max(duration, t.sequencedPosition + t.FullDuration);
        }

        internal void DoAppend(Tween t) => DoInsert(duration, t);

        internal void DoJoin(Tween t) => DoInsert(lastInsertPosition, t);

        internal void DoInsertCallback(float at, TweenCallback callback)
        {
            lastInsertPosition = at;
            if (callback == null) return;
            AddItem(new Item { time = at, callback = callback });
            duration = Math.Max(duration, at);
        }

        internal void DoAppendInterval(float interval)
        {
            lastInsertPosition = duration;
            duration += Math.Max(0f, interval);
        }

        internal void KillChildren()
        {
            foreach (var item in items) item.tween?.DoKill();
        }

        internal override void Startup() { }

        /// <summary>The position on the sequence's own timeline for a time across its loops.</summary>
        float InternalAt(float full)
        {
            var position = LoopPosition(full, out var loop);
            return IsBackwardLoop(loop) ? duration - position : position;
        }

        internal override void Render(float from, float to, UpdateMode mode)
        {
            if (mode != UpdateMode.Update && mode != UpdateMode.CompleteWithCallbacks)
            {
                RenderInternal(InternalAt(to), mode, !rendered);
                return;
            }
            // An update walks loop by loop, so the callbacks of every loop crossed are fired.
            var fromPosition = LoopPosition(from, out var fromLoop);
            var toPosition = LoopPosition(to, out var toLoop);
            if (toLoop - fromLoop > 1000) fromLoop = toLoop - 1000;
            for (var loop = fromLoop; loop <= toLoop && active; loop++)
            {
                var inclusive = !rendered;
                if (loop != fromLoop && loopType != LoopType.Yoyo)
                {
                    // A restarting loop sends the nested tweens back to their start first.
                    RenderInternal(0, UpdateMode.Silent, false);
                    inclusive = true;
                }
                var position = loop == toLoop ? toPosition : duration;
                if (loop == fromLoop && position < fromPosition) position = fromPosition;
                RenderInternal(IsBackwardLoop(loop) ? duration - position : position, mode, inclusive);
            }
        }

        /// <summary>Moves the timeline from the last rendered position to <paramref name="target"/>:
        /// nested tweens in time order (backwards in reverse order), callbacks crossed on the way.</summary>
        void RenderInternal(float target, UpdateMode mode, bool inclusive)
        {
            var from = rendered ? renderedPosition : 0f;
            rendered = true;
            renderedPosition = target;
            var callbacks = mode == UpdateMode.Update || mode == UpdateMode.CompleteWithCallbacks;
            if (target >= from)
            {
                foreach (var item in items.ToArray())
                {
                    if (!active) return;
                    if (item.callback != null)
                    {
                        if (callbacks && (item.time > from || (inclusive && item.time == from)) && item.time <= target) Fire(item.callback);
                        continue;
                    }
                    var t = item.tween;
                    if (target < item.time || IsDestroyed(t)) continue;
                    var local = Math.Min(target - item.time, t.FullDuration);
                    if (!t.startupDone || t.fullPosition != local) t.MoveTo(local, mode);
                }
            }
            else
            {
                var all = items.ToArray();
                for (var i = all.Length - 1; i >= 0; i--)
                {
                    if (!active) return;
                    var item = all[i];
                    if (item.callback != null)
                    {
                        if (callbacks && item.time < from && item.time >= target) Fire(item.callback);
                        continue;
                    }
                    var t = item.tween;
                    if (!t.startupDone || IsDestroyed(t)) continue;
                    var local = Math.Max(0f, Math.Min(target - item.time, t.FullDuration));
                    if (t.fullPosition != local) t.MoveTo(local, mode);
                }
            }
        }

        static bool IsDestroyed(Tween t) => t.target is UnityEngine.Object o && o == null;
    }
}
