// Stand-in for the Unity engine's coroutines and yield instructions (UnityEngine), for running the game's scripts without Unity.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    // Waits on the scaled game clock (Time.time).
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // A running routine. Yielding null (or any other value) waits for the next frame's coroutine
    // step after Update; WaitForSeconds for that step once the time has passed; WaitForEndOfFrame for
    // the end of the current frame; a Coroutine until it has finished. A yielded IEnumerator runs
    // inline, as a nested routine, before the outer one goes on.
    public sealed class Coroutine : YieldInstruction
    {
        // Every running coroutine, in start order.
        internal static List<Coroutine> running = new List<Coroutine>();

        internal MonoBehaviour owner;
        internal IEnumerator routine;
        Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingOn;
        int yieldFrame;
        double resumeTime;
        bool done;

        Coroutine() { }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine();
            c.owner = owner;
            c.routine = routine;
            c.stack.Push(routine);
            running.Add(c);
            c.Step();
            return c;
        }

        // The owner's coroutines running that routine, or all of them when routine is null.
        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in running.ToArray())
                if (c.owner == (object)owner && (routine == null || c.routine == routine))
                    c.Finish();
        }

        internal void Finish()
        {
            done = true;
            running.Remove(this);
        }

        // Resumes the routines whose wait is over: at the end of the frame those waiting on
        // WaitForEndOfFrame, otherwise the others. One that yields again waits anew.
        internal static void ResumeAll(bool endOfFrame)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done)
                    continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    c.Finish();
                    continue;
                }
                if ((c.waitingOn is WaitForEndOfFrame) != endOfFrame)
                    continue;
                Coroutine inner = c.waitingOn as Coroutine;
                if (!endOfFrame && (c.yieldFrame >= Time.frameCount || (inner != null && !inner.done)
                    || (c.waitingOn is WaitForSeconds && Time.gameTime + 1e-6 < c.resumeTime)))
                    continue;
                c.Step();
            }
        }

        void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                if (done)
                    return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                        Finish();
                    continue;
                }
                IEnumerator nested = top.Current as IEnumerator;
                if (nested != null)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingOn = top.Current;
                yieldFrame = Time.frameCount;
                WaitForSeconds wait = waitingOn as WaitForSeconds;
                if (wait != null)
                    resumeTime = Time.gameTime + wait.seconds;
                return;
            }
        }
    }
}
