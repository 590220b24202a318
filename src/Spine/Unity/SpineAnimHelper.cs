using System;
using System.Collections;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Object = UnityEngine.Object;

namespace Spine.Unity
{
    public class SpineAnimHelper : PermanentSingleton<SpineAnimHelper>
    {
        /// <summary>
        /// Shared across calls but never assigned or read in this class.
        /// </summary>
        private static AnimationState.TrackEntryDelegate _delComplete;

        /// <summary>
        /// Set GameObject layer sorting
        /// </summary>
        /// <param name="_spineAnimation">Spine animation gameobject. Required `MeshRenderer` component.</param>
        /// <param name="layer">Target layer.</param>
        public static void SetLayer(GameObject _spineAnimation, int layer)
        {
            MeshRenderer meshAnim = _spineAnimation.GetComponent<MeshRenderer>();
            SetLayer(meshAnim, layer);
        }

        /// <summary>
        /// Set layer spine anim.
        /// </summary>
        /// <param name="meshAnim">Spine anim.</param>
        /// <param name="layer">Layer.</param>
        public static void SetLayer(MeshRenderer meshAnim, int layer)
        {
            if (meshAnim != null)
            {
                meshAnim.sortingOrder = layer;
            }
        }

        /// <summary>
        /// Get GameObject layer sorting
        /// </summary>
        /// <param name="_spineAnimation">Spine animation gameobject. Required `MeshRenderer` renderer.</param>
        /// <returns>Target layer</returns>
        public static int GetLayer(GameObject _spineAnimation)
        {
            MeshRenderer meshAnim = _spineAnimation.GetComponent<MeshRenderer>();
            int layer = 0;
            if (meshAnim != null)
            {
                layer = meshAnim.sortingOrder;
            }

            return layer;
        }

        /// <summary>
        /// Play current animation
        /// </summary>
        /// <param name="_spineAnimation">Spine animation to playing.</param>
        public static void PlayAnim(SkeletonAnimation _spineAnimation, string anim)
        {
            PlayAnim(_spineAnimation, anim, null);
        }

        /// <summary>
        /// Play current animation
        /// </summary>
        /// <param name="_spineAnimation">Spine animation to playing.</param>
        /// <param name="anim">Name anim.</param>
        /// <param name="duration">Duration animation.</param>
        public static void PlayAnim(SkeletonAnimation _spineAnimation, string anim, out float duration)
        {
            PlayAnim(_spineAnimation, anim, false, null, out duration);
        }

        /// <summary>
        /// Play current animation
        /// </summary>
        /// <param name="_spineAnimation">Spine animation to playing.</param>
        /// <param name="anim">Name anim.</param>
        /// <param name="onEndAnim">On end playing anim</param>
        public static void PlayAnim(SkeletonAnimation _spineAnimation, string anim, Action onEndAnim = null)
        {
            float duration = 0;
            bool isLoop = false;
            PlayAnim(_spineAnimation, anim, isLoop, onEndAnim, out duration);
        }

        /// <summary>
        /// Play current animation
        /// </summary>
        /// <param name="_spineAnimation">Spine animation to playing.</param>
        /// <param name="anim">Name anim.</param>
        /// <param name="isLoop">If set to <c>true</c> is loop.</param>
        /// <param name="onEndAnim">On end playing anim</param>
        public static void PlayAnim(SkeletonAnimation _spineAnimation, string anim, bool isLoop, Action onEndAnim = null)
        {
            float duration = 0;
            PlayAnim(_spineAnimation, anim, isLoop, onEndAnim, out duration);
        }

        /// <summary>
        /// Play anim special skeletonAnimation.
        /// </summary>
        /// <param name="_spineAnimation">Spine animation to playing.</param>
        /// <param name="anim">Name anim.</param>
        /// <param name="isLoop">If set to <c>true</c> is loop.</param>
        /// <param name="onComplete">On end playing anim</param>
        private static void PlayAnim(SkeletonAnimation _spineAnimation, string anim, bool isLoop, Action onComplete, out float duration)
        {
            // The out value stays 0 whenever the animation is not started, so callers must not
            // treat 0 as a real length.
            duration = 0;
            if (_spineAnimation == null)
            {
                Debug.LogErrorFormat("Can`t play spine anim {0}. SkeletonAnimation is null!", anim);
                return;
            }

            if (_spineAnimation.Skeleton == null)
            {
                Debug.LogErrorFormat("Can`t play spine anim {0}. SkeletonAnimation skeleton is null!", anim);
                return;
            }

            // An unknown name is not an error: the callback fires at once and nothing is played.
            Animation curAnim = _spineAnimation.Skeleton.Data.FindAnimation(anim);
            if (curAnim != null)
            {
                duration = curAnim.Duration;
                if (_spineAnimation.enabled)
                {
                    // Completion is timed by the clip duration rather than a Spine event, so a
                    // looping clip still reports completion once after one cycle, and a later
                    // SetAnimation does not cancel the pending callback.
                    Instance.StartCoroutine(Instance.OnCompleteAnim(duration, onComplete));
                    // Always plays on track 1, replacing whatever that track held; track 0 is left
                    // untouched.
                    _spineAnimation.state.SetAnimation(1, anim, isLoop);
                }
                else if (onComplete != null)
                {
                    onComplete();
                }
            }
            else if (onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>
        /// Return callback anim is end.
        /// </summary>
        /// <returns>The on complete anim.</returns>
        /// <param name="duration">Duration.</param>
        /// <param name="onComplete">On complete.</param>
        IEnumerator OnCompleteAnim(float duration, Action onComplete)
        {
            yield return new WaitForSeconds(duration);
            // Target.Equals(null) catches a destroyed Unity object whose C# reference is still
            // alive, so callbacks bound to a destroyed component are dropped. Static lambdas have
            // a null Target and are dropped as well.
            if (onComplete != null && onComplete.Target != null && !onComplete.Target.Equals(null))
            {
                onComplete();
            }
        }

        /// <summary>
        /// Waiting stop particle system
        /// </summary>
        /// <param name="particleEffect">Particle effect.</param>
        /// <param name="callback">Callback.</param>
        public static void WaitStopParticle(ParticleSystem particleEffect, Action callback)
        {
            // Runs on the singleton, so the wait survives the caller being disabled; a destroyed
            // particle system would throw inside the loop.
            Instance.StartCoroutine(Instance.WaitingStopParticleSystem(particleEffect, callback));
        }

        /// <summary>
        /// Waiting stop particle system to compilation
        /// </summary>
        /// <param name="particleEffect">Particle effect.</param>
        /// <param name="callback">Callback.</param>
        IEnumerator WaitingStopParticleSystem(ParticleSystem particleEffect, Action callback)
        {
            // Waits one frame so a particle system started in the same frame has time to report
            // isPlaying.
            yield return new WaitForEndOfFrame();

            while (true)
            {
                // Yielding a bool just waits one frame; the loop polls isStopped once per frame
                // until it is true.
                yield return particleEffect.isPlaying;
                if (particleEffect.isStopped)
                {
                    if (callback != null)
                    {
                        callback();
                    }

                    yield break;
                }
            }
        }
    }
}
