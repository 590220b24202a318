/*
 * Extension methods that pass each call unchanged to the SpineAnimHelper method of the same name,
 * so callers can write anim.PlayAnim(...) or obj.SetLayer(...). No behaviour of its own lives
 * here.
 */
using System;
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>
    /// Call forms of SpineAnimHelper on the animation or object itself.
    /// </summary>
    public static class SpineAnimExtension
    {
        public static void PlayAnim(this SkeletonAnimation spineAnimation, string anim)
        {
            SpineAnimHelper.PlayAnim(spineAnimation, anim);
        }

        public static void PlayAnim(this SkeletonAnimation spineAnimation, string anim, Action onEndAnim)
        {
            SpineAnimHelper.PlayAnim(spineAnimation, anim, onEndAnim);
        }

        /// <summary>
        /// The helper sets duration; this wrapper only passes the out parameter through.
        /// </summary>
        public static void PlayAnim(this SkeletonAnimation spineAnimation, string anim, out float duration)
        {
            SpineAnimHelper.PlayAnim(spineAnimation, anim, out duration);
        }

        public static void SetLayer(this GameObject spineAnimation, int layer)
        {
            SpineAnimHelper.SetLayer(spineAnimation, layer);
        }

        public static int GetLayer(this GameObject spineAnimation)
        {
            return SpineAnimHelper.GetLayer(spineAnimation);
        }

        /// <summary>
        /// When the callback fires is decided entirely by SpineAnimHelper.WaitStopParticle.
        /// </summary>
        public static void WaitStopParticle(this ParticleSystem particleEffect, Action callback)
        {
            SpineAnimHelper.WaitStopParticle(particleEffect, callback);
        }
    }
}
