/*
 * Animates the lightning bird. Idle enables the idle Spine manager and particles, then completes.
 * The destroying types turn off the idle animation. A bird locked in a sarcophagus then only hides
 * the screen shade and completes. Any other bird hides its body, shows the shade at 0.3 and plays
 * the blow-up effect, whose end callback hides the shade and completes. Drop and every other type
 * complete at once.
 */
using UnityEngine;
using CalveVel.Helpers;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.SpineAnim;
using System.Collections;

namespace BubbleBirds5.Game
{
    public class LightningBirdAnimator : AnimatorBase
    {
        [SerializeField]
        private AnimationType _typeBlowUpFX;
        [SerializeField]
        private GameObject _birdBodyObject;
        [SerializeField]
        private SpineAnimManager _idleAnim;
        [SerializeField]
        private ParticleSystem _particleSystemIdle;

        /// <summary>
        /// These defaults, with the bird not locked and a score of zero, apply until StartAnimation
        /// receives data.
        /// </summary>
        private ParamAnim curParam = new ParamAnim();

        public class ParamAnim
        {
            public bool LockedInSarcophagus;
            public int Score;
        }

        public override AnimSourceType SourceTypeAnim => AnimSourceType.common;

        public AnimSubTypeDefault ConvertAnimType(int typeAnim)
        {
            return ConvertType<AnimSubTypeDefault>(typeAnim);
        }

        public override void OnInitAnimator(object data = null)
        {
            
        }

        public override void OnReInitAnimator(object data = null)
        {
            base.OnReInitAnimator(data);
        }

        public override void StartAnimation(int animationType, object data)
        {
            base.StartAnimation(animationType, data);
            if (data != null)
            {
                // Data of another type leaves curParam null; the check passed to
                // PlayBlowupAnimation then treats the bird as not locked.
                curParam = data as ParamAnim;
            }
            AnimSubTypeDefault aType = ConvertAnimType(animationType);
            switch (aType)
            {
                
                case AnimSubTypeDefault.idle:
                    _idleAnim.enabled = true;
                    _particleSystemIdle.Play();
                    CompleteAnimation();
                    break;
                case AnimSubTypeDefault.blowUp:
                case AnimSubTypeDefault.finalAnimation:
                case AnimSubTypeDefault.match:
                case AnimSubTypeDefault.fastDestroy:
                    _idleAnim.enabled = false;
                    PlayBlowupAnimation (curParam != null && curParam.LockedInSarcophagus);
                    break;
                default:
                    CompleteAnimation();
                    break;
            }
        }

        public override void StopAnimation()
        {
            base.StopAnimation();
        }

        protected override void CompleteAnimation()
        {
            // CurrentAnimation is read before base.CompleteAnimation runs, so it still names the
            // step being finished.
            AnimSubTypeDefault aType = ConvertAnimType(CurrentAnimation);
            if (aType == AnimSubTypeDefault.blowUp ||
                aType == AnimSubTypeDefault.match||
                aType == AnimSubTypeDefault.finalAnimation)
            {
                // A string-named StopCoroutine affects only coroutines started by that name, and
                // it does nothing when none is running.
                StopCoroutine("WaitingStopParticleSystem");
            }
            
            base.CompleteAnimation();
        }

        private void PlayBlowupAnimation(bool lockedInSarcophagus)
        {
            if (lockedInSarcophagus)
            {
                Singleton<BulletEffectManager>.Instance.HideShade();
                CompleteAnimation();
            }
            else
            {
                _birdBodyObject.SetActive(false);
                Singleton<BulletEffectManager>.Instance.ShowShade(0.3f);
                // Completion waits for the effect to call OnEndAnimBlowup.
                Singleton<GameElementEffects>.Instance.PlayEffect(_typeBlowUpFX, transform.position, OnEndAnimBlowup);
            }
        }

        /// <summary>
        /// Waits the given seconds and then runs the same ending as the effect callback.
        /// </summary>
        IEnumerator WaitingStopParticleSystem(float timer)
        {
            yield return new WaitForSeconds (timer);

            OnEndAnimBlowup ();
        }
        

        /// <summary>
        /// The shade is hidden before completion so it does not stay on screen after the blow-up
        /// finishes.
        /// </summary>
        private void OnEndAnimBlowup() 
        {
            Singleton<BulletEffectManager>.Instance.HideShade();
            CompleteAnimation ();
        }
    }
}
