/*
 * Animates the ice bird through a Spine skeleton, an idle particle system and effects played by
 * the shared effects singleton. Init and generate start the idle particles and the idle clip, then
 * complete at once. Update, which is ParamAnim.APPEAR, stops the idle particles, shows the bird
 * tinted to ElementColor, plays the activation clip and an effect, and completes only when the
 * clip ends. Destroying steps hide the whole object, play the blow-up effect at its position and
 * complete at once, without waiting for the effect.
 */
using System;
using System.Collections;
using UnityEngine;
using Spine.Unity;
using BubbleBirds5.SpineAnim;
using DG.Tweening;
using CalveVel.Helpers.Singleton;
using Random = UnityEngine.Random;

using BubbleBirds5.Model.Game.Birds;
using Color = BubbleBirds5.Model.Game.Birds.Color;

namespace BubbleBirds5.Game
{
    public class IceBirdAnimator : ElementAnimator
    {
        private const string KEY_IDLE = "Idle";
        private const string KEY_UPDATE = "Activation";
        private const string KEY_BLOWUP = "Destroy";

        [SerializeField]
        private AnimationType _typeBlowUpFX;

        [SerializeField]
        private AnimationType _typeUpdateFX;

        [SerializeField]
        private SkeletonAnimation _spineAnim;
        [SerializeField]
        private BirdColorSwitch _blendBird;
        [SerializeField]
        private ParticleSystem _particleIdle;

        /// <summary>
        /// These default parameters, with a blue bird, are used until StartAnimation receives data.
        /// </summary>
        private ParamAnim _curParam = new ParamAnim();

        /// <summary>
        /// Receives the idle clip length from PlayAnim.
        /// </summary>
        private float _durationSpineAnim;


        public class ParamAnim : ElementAnimParams
        {
            // The ice breaks and shows the bird of ElementColor.
            public const int APPEAR = (int)AnimSubTypeDefault.update;
            public Color ElementColor = Color.Blue;
        }


        public override void StartAnimation(int animationType, object data)
        {
            base.StartAnimation(animationType, data);
            if(data != null)
            {
                // Non-null data replaces the stored parameters; null data keeps the ones from
                // earlier calls.
                _curParam = data as ParamAnim;
            }

            AnimSubTypeDefault typeAnim = ConvertAnimType(animationType);

            switch (typeAnim)
            {
                case AnimSubTypeDefault.init:
                case AnimSubTypeDefault.generate:
                    _particleIdle.gameObject.SetActive(true);
                    _particleIdle.Play(true);
                    _spineAnim.PlayAnim(KEY_IDLE, out _durationSpineAnim);
                    // The step completes at once rather than waiting for the idle clip.
                    CompleteAnimation();
                    break;
                case AnimSubTypeDefault.update:
                    // Completion is deferred to OnEndUpdate, which the activation clip calls when
                    // it ends.
                    PlayUpdateAnim();
                    break;
                case AnimSubTypeDefault.finalAnimation:
                case AnimSubTypeDefault.drop:
                case AnimSubTypeDefault.match:
                case AnimSubTypeDefault.fastDestroy:
                    PlayAnimDestroy();
                    CompleteAnimation();
                    break;
                default:
                    CompleteAnimation();
                    break;
            }
            
        }
        
        private void PlayAnimDestroy()
        {
            _particleIdle.Stop(true);
            Hashtable modifiers = new Hashtable();
            // The object is hidden before the effect starts; its transform position can still be
            // read while it is inactive.
            gameObject.SetActive(false);
            Singleton<GameElementEffects>.Instance.PlayEffect(_typeBlowUpFX, transform.position, null, modifiers);
        }
        private void PlayUpdateAnim()
        {
            _particleIdle.Stop(true);
            _blendBird.gameObject.SetActive(true);
            _blendBird.SwithColor(_curParam.ElementColor);
            _spineAnim.PlayAnim(KEY_UPDATE, OnEndUpdate);
            
            Hashtable modifiers = new Hashtable();
            Singleton<GameElementEffects>.Instance.PlayEffect(_typeUpdateFX, transform.position, null, modifiers);
        }

        private void OnEndUpdate()
        {
            CompleteAnimation();
        }

        /// <summary>
        /// Waits until the end of the frame, then one frame at a time until the particle system
        /// stops playing. If it has stopped, the system is deactivated and put back under this
        /// animator. The callback, if any, runs last.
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
                if(particle.transform.parent != this.transform)
                {
                    particle.transform.SetParent(this.transform);
                }
            }
            
            if(callback != null)
            {
                callback.Invoke();
            }
        }
    }
}
