// Stand-in for DOTween's Tween, Tweener and Sequence (DG.Tweening), for running the game's scripts without Unity.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal float duration;        // one loop
        internal int loops = 1;         // -1 = infinite
        internal LoopType loopType = LoopType.Restart;
        internal bool isRelative;
        internal float elapsed;         // time played by the runner, loops included
        internal bool started;
        float lastTime = -1f;

        protected Tween()
        {
            DOTweenRunner.Add(this);
        }

        /// <summary>
        /// The whole length, loops included (infinite loops: infinity).
        /// </summary>
        public float Duration()
        {
            return loops < 0 ? float.PositiveInfinity : duration * loops;
        }

        /// <summary>
        /// The end value counts from the value the target has when the tween starts.
        /// </summary>
        public Tween SetRelative()
        {
            isRelative = true;
            return this;
        }

        public Tween SetLoops(int loops, LoopType loopType)
        {
            this.loops = loops;
            this.loopType = loopType;
            return this;
        }

        internal virtual bool TargetDestroyed()
        {
            return false;
        }

        /// <summary>
        /// Moves the tween to the given time, loops included. The start values are taken the first
        /// time. Returns true once the tween has played to its end.
        /// </summary>
        internal bool Goto(float time)
        {
            bool complete = loops >= 0 && time >= Duration();
            if (complete)
                time = Duration();
            if (started && time == lastTime)
                return complete;
            if (!started)
            {
                started = true;
                Startup();
            }

            bool forward = time >= lastTime;
            lastTime = time;

            int cycle = duration <= 0f ? 0 : complete ? loops - 1 : (int)(time / duration);
            float cycleTime = Mathf.Clamp(time - cycle * duration, 0f, duration);
            // Yoyo plays every second loop backwards.
            if (loopType == LoopType.Yoyo && cycle % 2 == 1)
            {
                cycleTime = duration - cycleTime;
                forward = !forward;
            }
            Apply(cycleTime, forward);
            return complete;
        }

        internal abstract void Startup();

        internal abstract void Apply(float cycleTime, bool forward);
    }

    /// <summary>
    /// Tweens one Vector3 value through a getter and a setter, on all axes or on one.
    /// </summary>
    public class Tweener : Tween
    {
        internal const int AllAxes = 0, AxisX = 1, AxisY = 2;

        readonly UnityEngine.Object target;
        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;
        readonly Vector3 endValue;
        readonly int axis;
        Vector3 startValue;
        Vector3 changeValue;
        // A shake: one offset from the start value per swing; the last is zero.
        internal Vector3[] shakeOffsets;

        internal Tweener(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration, int axis)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.axis = axis;
        }

        internal override bool TargetDestroyed()
        {
            return !ReferenceEquals(target, null) && target == null;
        }

        internal override void Startup()
        {
            startValue = getter();
            changeValue = isRelative ? endValue : endValue - startValue;
        }

        internal override void Apply(float cycleTime, bool forward)
        {
            Vector3 value;
            if (shakeOffsets == null)
            {
                float t = duration > 0f ? cycleTime / duration : 1f;
                value = startValue + changeValue * (t * (2f - t));
            }
            else
            {
                // Straight lines from one swing to the next, starting at the start value.
                float swing = duration > 0f ? cycleTime / duration * shakeOffsets.Length : shakeOffsets.Length;
                int index = Mathf.Min((int)swing, shakeOffsets.Length - 1);
                Vector3 from = index == 0 ? Vector3.zero : shakeOffsets[index - 1];
                value = startValue + from + (shakeOffsets[index] - from) * Mathf.Clamp01(swing - index);
            }

            if (axis != AllAxes)
            {
                Vector3 current = getter();
                if (axis == AxisX)
                    current.x = value.x;
                else
                    current.y = value.y;
                value = current;
            }
            setter(value);
        }
    }

    /// <summary>
    /// Plays its tweens on one timeline: Append after the end, Join with the tween added last,
    /// Insert at a given time. A tween starts (takes its start values) when the timeline reaches it.
    /// </summary>
    public class Sequence : Tween
    {
        readonly List<Tween> tweens = new List<Tween>();
        readonly List<float> startTimes = new List<float>();
        float lastStartTime;

        internal Sequence()
        {
        }

        public Sequence Append(Tween tween)
        {
            return Insert(duration, tween);
        }

        public Sequence Join(Tween tween)
        {
            return Insert(lastStartTime, tween);
        }

        public Sequence Insert(float atPosition, Tween tween)
        {
            DOTweenRunner.Remove(tween);
            tweens.Add(tween);
            startTimes.Add(atPosition);
            lastStartTime = atPosition;
            duration = Mathf.Max(duration, atPosition + tween.Duration());
            return this;
        }

        internal override bool TargetDestroyed()
        {
            foreach (Tween tween in tweens)
            {
                if (tween.TargetDestroyed())
                    return true;
            }
            return false;
        }

        internal override void Startup()
        {
        }

        // Going backwards the tweens are visited last to first, so that on a shared value the
        // earlier tween's state is the one left behind.
        internal override void Apply(float cycleTime, bool forward)
        {
            for (int n = 0; n < tweens.Count; n++)
            {
                int i = forward ? n : tweens.Count - 1 - n;
                float local = cycleTime - startTimes[i];
                if (local < 0f && !tweens[i].started)
                    continue;
                tweens[i].Goto(Mathf.Clamp(local, 0f, tweens[i].Duration()));
            }
        }
    }
}
