/*
 * Animates the metal bird. Init, as well as OnInitAnimator and OnReInitAnimator, restores the idle
 * state: it stops any stored blow-up coroutine, enables the animation manager and shows the bird.
 * Every destroying type hides the bird and plays the blow-up effect at its position, then
 * completes at once without waiting for the effect.
 */
using System;
using System.Collections;
using UnityEngine;
using BubbleBirds5.SpineAnim;
using Spine.Unity;
using CalveVel.Helpers;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Game
{
    public class MetallBirdAnimator : ElementAnimator
    {
        private const string KEY_BLOWUP = "Death";

        [SerializeField]
        private AnimationType _typeBlowUpFX;

        [SerializeField]
        private GameObject _objBird;

        [SerializeField]
        private SkeletonAnimation _bird;

        [SerializeField]
        private SpineAnimManager _animManager;

        /// <summary>
        /// Stored coroutine handle; PlayAnimIdle stops it and clears it when it is set.
        /// </summary>
        private Coroutine _crtBlowup;
        private float _durationAnim;

        public override void OnInitAnimator(object data = null)
        {
            // Idle is restored before base initialization so that a reused object shows its bird
            // again.
            PlayAnimIdle();
            base.OnInitAnimator(data);
        }

        public override void OnReInitAnimator(object data = null)
        {
            PlayAnimIdle();
            base.OnReInitAnimator(data);
        }

        public override void StartAnimation(int animationType, object data)
        {
            base.StartAnimation(animationType, data);

            AnimSubTypeDefault typeAnim = ConvertAnimType(animationType);

            switch (typeAnim)
            {
                case AnimSubTypeDefault.blowUp:
                case AnimSubTypeDefault.finalAnimation:
                case AnimSubTypeDefault.drop:
                case AnimSubTypeDefault.match:
                case AnimSubTypeDefault.fastDestroy:
                     FastDestroyAnim();
                    CompleteAnimation();
                    break;
                case AnimSubTypeDefault.init:
                    PlayAnimIdle();
                    CompleteAnimation();
                    break;
                default:
                    CompleteAnimation();
                    break;
            }
        }

        private void PlayAnimIdle()
        {
            if(_crtBlowup != null)
            {
                StopCoroutine(_crtBlowup);
                _crtBlowup = null;
            }
            // The animation manager is optional; without one only the bird object is reactivated.
            if (_animManager != null)
            {
                _animManager.enabled = true;
            }
            _objBird.SetActive(true);
        }

        private void FastDestroyAnim()
        {
            Hashtable modifiers = new Hashtable();
            _objBird.SetActive(false);
            Singleton<GameElementEffects>.Instance.PlayEffect(_typeBlowUpFX, transform.position, null, modifiers);
        }
        
        /// <summary>
        /// Waits until the end of the frame, then polls each frame until the particle system stops
        /// playing. A stopped system is deactivated and put back under this animator before the
        /// optional callback runs.
        /// </summary>
        private IEnumerator WaitingStopParticleSystem(ParticleSystem particle, Action callback)
        {
            yield return new WaitForEndOfFrame();
            while (particle.isPlaying == true)
            {
                yield return null;
            }

            if (particle.isStopped)
            {
                particle.gameObject.SetActive(false);
                if (particle.transform.parent != this.transform)
                {
                    particle.transform.SetParent(this.transform);
                }
            }

            if (callback != null)
            {
                callback.Invoke();
            }
        }
    }
}
