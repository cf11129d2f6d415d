// Stand-in for the DOTween tweening library (DG.Tweening), for running the game's scripts without Unity.
// Tweens play on the engine's frames: a runner object advances every live tween by Time.deltaTime.
// Tweeners ease out quadratically (DOTween's default ease); sequences and shakes run linearly.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum LogBehaviour
    {
        Default,
        Verbose,
        ErrorsOnly
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public static class DOTween
    {
        // A tween whose target was destroyed is dropped: quietly in safe mode, else with an error.
        internal static bool useSafeMode = true;
        internal static LogBehaviour logBehaviour = LogBehaviour.ErrorsOnly;

        public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour)
        {
            DOTween.useSafeMode = useSafeMode;
            DOTween.logBehaviour = logBehaviour;
            DOTweenRunner.Create();
        }

        public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            return new Tweener(null, getter, setter, endValue, duration, Tweener.AllAxes);
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    /// <summary>
    /// The hidden object that plays the tweens, made on first use and kept across scene loads.
    /// </summary>
    internal class DOTweenRunner : MonoBehaviour
    {
        static DOTweenRunner instance;
        readonly List<Tween> tweens = new List<Tween>();

        internal static void Create()
        {
            if (instance == null)
            {
                GameObject go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<DOTweenRunner>();
            }
        }

        internal static void Add(Tween tween)
        {
            Create();
            instance.tweens.Add(tween);
        }

        // A tween put into a sequence is played by the sequence from then on.
        internal static void Remove(Tween tween)
        {
            if (instance != null)
                instance.tweens.Remove(tween);
        }

        void Update()
        {
            for (int i = 0; i < tweens.Count; i++)
            {
                Tween tween = tweens[i];
                bool done;
                if (tween.TargetDestroyed())
                {
                    if (!DOTween.useSafeMode)
                        Debug.LogError("DOTween: the target of a tween was destroyed");
                    else if (DOTween.logBehaviour == LogBehaviour.Verbose)
                        Debug.Log("DOTween: a tween whose target was destroyed is dropped");
                    done = true;
                }
                else
                {
                    tween.elapsed += Time.deltaTime;
                    done = tween.Goto(tween.elapsed);
                }

                if (done)
                {
                    tweens.RemoveAt(i);
                    i--;
                }
            }
        }
    }
}
