// Stand-in for Unity's coroutines and yield instructions: a coroutine runs to its first yield at
// once and resumes in the frame loop; it stops with its object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object waiting;
        internal float resumeTime;
        internal int minFrame;
        internal int ranInPass = -1;
        internal CoroutinePhase phase;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    internal enum CoroutinePhase { Update, EndOfFrame }

    /// <summary>The running coroutines of every MonoBehaviour.</summary>
    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { owner = owner, root = routine, methodName = methodName };
            c.stack.Push(routine);
            running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in running.Where(c => c.owner == (object)owner && which(c)).ToList()) Finish(c);
        }

        internal static void StopAll(MonoBehaviour owner) => Stop(owner, c => true);

        internal static void Clear() => running.Clear();

        static void Finish(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
        }

        static int pass;

        internal static void Run(CoroutinePhase phase)
        {
            pass++;
            // A coroutine that waits for another resumes in the same pass as the one it waits for ends.
            for (var progress = true; progress;)
            {
                progress = false;
                foreach (var c in running.ToList())
                {
                    if (c.done) continue;
                    if (c.owner == null || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                    if (c.phase != phase || Time.frameCount < c.minFrame || c.ranInPass == pass) continue;
                    if (c.waiting is Coroutine other && !other.done) continue;
                    if (c.waiting is WaitForSeconds && Time.time < c.resumeTime) continue;
                    c.ranInPass = pass;
                    Step(c);
                    progress = true;
                }
            }
        }

        static void Step(Coroutine c)
        {
            c.waiting = null;
            c.phase = CoroutinePhase.Update;
            while (!c.done && c.stack.Count > 0)
            {
                var top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    continue;
                }
                var current = top.Current;
                switch (current)
                {
                    case IEnumerator nested:
                        c.stack.Push(nested);
                        continue;
                    case WaitForSeconds wait:
                        c.waiting = wait;
                        c.resumeTime = Time.time + wait.seconds;
                        break;
                    case WaitForEndOfFrame _:
                        c.phase = CoroutinePhase.EndOfFrame;
                        c.minFrame = Time.frameCount;
                        return;
                    case Coroutine other:
                        c.waiting = other;
                        break;
                }
                // Any other yielded value, null included, resumes on the next frame in this stub.
                // Unity does the same for null, but holds an AsyncOperation until it completes and
                // a WaitForFixedUpdate until the fixed update.
                c.minFrame = Time.frameCount + 1;
                return;
            }
            Finish(c);
        }
    }
}
