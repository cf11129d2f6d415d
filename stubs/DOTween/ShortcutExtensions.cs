// Stand-in for DOTween's ShortcutExtensions (DG.Tweening), for running the game's scripts without Unity.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, () => target.position, x => target.position = x, endValue, duration, Tweener.AllAxes);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, () => target.position, x => target.position = x, new Vector3(endValue, 0f, 0f), duration, Tweener.AxisX);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, () => target.position, x => target.position = x, new Vector3(0f, endValue, 0f), duration, Tweener.AxisY);
        }

        /// <summary>
        /// Tweens the Euler angles, each axis the short way round.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, () => NearestAngles(target.eulerAngles, endValue), x => target.eulerAngles = x, endValue, duration, Tweener.AllAxes);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, () => target.localScale, x => target.localScale = x, new Vector3(0f, endValue, 0f), duration, Tweener.AxisY);
        }

        /// <summary>
        /// The scale swings vibrato times a second, in and out on all axes, by strength at first and
        /// less with every swing, and ends where it began. randomness (0 to 180) shortens each swing
        /// by a random share of up to randomness / 180.
        /// </summary>
        public static Tweener DOShakeScale(this Transform target, float duration, float strength, int vibrato, float randomness)
        {
            Tweener tweener = new Tweener(target, () => target.localScale, x => target.localScale = x, Vector3.zero, duration, Tweener.AllAxes);
            int swings = Mathf.Max(2, Mathf.RoundToInt(vibrato * duration));
            tweener.shakeOffsets = new Vector3[swings];
            for (int i = 0; i < swings - 1; i++)
            {
                float swing = strength * (1f - (float)i / swings) * (1f - Random.Range(0f, randomness / 180f));
                if (i % 2 == 1)
                    swing = -swing;
                tweener.shakeOffsets[i] = new Vector3(swing, swing, swing);
            }
            return tweener;
        }

        // The current angles moved by whole turns to lie within half a turn of the end angles.
        static Vector3 NearestAngles(Vector3 current, Vector3 end)
        {
            return new Vector3(NearestAngle(current.x, end.x), NearestAngle(current.y, end.y), NearestAngle(current.z, end.z));
        }

        static float NearestAngle(float current, float end)
        {
            while (current - end > 180f) current -= 360f;
            while (end - current > 180f) current += 360f;
            return current;
        }
    }
}
