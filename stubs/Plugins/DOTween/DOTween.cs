// Stand-in for DOTween's static DOTween class: makes value tweens, sequences and shakes, and kills tweens by target or id.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public interface IDOTweenInit
    {
        IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity);
    }

    public class DOTween : IDOTweenInit
    {
        private static readonly DOTween _instance = new DOTween();

        /// <summary>
        /// Nothing to set up here: tweens always run in safe mode and lists grow as needed.
        /// </summary>
        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
        {
            // All three arguments are ignored, unlike DOTween, which applies the recycling,
            // safe-mode and log settings given here. The object that runs the tweens is made only
            // when the first tween is added, not during Init.
            return _instance;
        }

        public IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity)
        {
            return this;
        }

        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
        {
        }

        public static TweenerCore<float, float, NoOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<float, float, NoOptions>(getter, setter, endValue, duration,
                (a, b, t) => a + (b - a) * t));
        }

        public static TweenerCore<double, double, NoOptions> To(DOGetter<double> getter, DOSetter<double> setter, double endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<double, double, NoOptions>(getter, setter, endValue, duration,
                (a, b, t) => a + (b - a) * t));
        }

        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<int, int, NoOptions>(getter, setter, endValue, duration,
                (a, b, t) => (int)Math.Round(a + (b - a) * (double)t)));
        }

        public static TweenerCore<Vector3, Vector3, NoOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<Vector3, Vector3, NoOptions>(getter, setter, endValue, duration, LerpVector3));
        }

        public static TweenerCore<Color, Color, NoOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<Color, Color, NoOptions>(getter, setter, endValue, duration,
                (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t)));
        }

        /// <summary>
        /// A tween with no getter: it calls setter with values from startValue to endValue.
        /// </summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return To(() => startValue, setter, endValue, duration);
        }

        /// <summary>
        /// Shakes around the start value through vibrato points a second, up to strength on each axis
        /// (shrinking towards the end with fadeOut), and ends back on the start value.
        /// </summary>
        public static Tweener Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, Vector3 strength,
            int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            // The randomness argument is ignored: each point takes an independent offset between
            // minus and plus strength on each axis. In DOTween, randomness sets how far each new
            // shake direction may turn from the previous one.
            Vector3[] offsets = ShakeOffsets(duration, strength, vibrato, fadeOut);
            return TweenManager.Add(new TweenerCore<Vector3, Vector3[], NoOptions>(getter, setter, offsets, duration,
                (start, points, t) =>
                {
                    float segment = t * (points.Length - 1);
                    int i = Math.Min((int)segment, points.Length - 2);
                    return start + LerpVector3(points[i], points[i + 1], segment - i);
                }));
        }

        public static Sequence Sequence()
        {
            return TweenManager.Add(new Sequence());
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            return targetOrId == null ? 0 : TweenManager.Kill(targetOrId, complete);
        }

        internal static Vector3 LerpVector3(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        private static Vector3[] ShakeOffsets(float duration, Vector3 strength, int vibrato, bool fadeOut)
        {
            int count = Math.Max(2, (int)(vibrato * duration));
            Vector3[] points = new Vector3[count + 1];
            for (int i = 1; i < count; i++)
            {
                float scale = fadeOut ? (count - i) / (float)count : 1f;
                points[i] = new Vector3(RandomSigned() * strength.x, RandomSigned() * strength.y, RandomSigned() * strength.z) * scale;
            }

            return points;
        }

        private static float RandomSigned()
        {
            return UnityEngine.Random.Range(-1f, 1f);
        }
    }
}
