// Stand-in for DOTween's TweenExtensions: control calls on a tween the game holds.
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t.active && !t.isComplete)
            {
                t.isPlaying = true;
            }

            return t;
        }

        /// <summary>
        /// Stops the tween without OnComplete; with complete it first jumps to the end and calls OnComplete.
        /// </summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (!t.active)
            {
                return;
            }

            if (complete)
            {
                t.Complete();
            }

            t.Kill();
        }

        public static bool IsPlaying(this Tween t)
        {
            return t.active && t.isPlaying;
        }
    }
}
