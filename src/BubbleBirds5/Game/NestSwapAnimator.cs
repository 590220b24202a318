/*
 * Fades in a Spine animation playing "Rotate" after three idle seconds, and fades it out when the
 * board is pressed. GameEventManager events drive it: level ready enables it, level complete
 * disables it, a press stops the wait, a release restarts it, and a count under 2 shots stops
 * everything. _currentState tracks the phase and the skeleton alpha is the fade value. The tween
 * id "swapFadeAnimation" lets a new fade cancel an earlier one.
 */
using System;
using Spine.Unity;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using DG.Tweening;

namespace BubbleBirds5.Game
{
    public class NestSwapAnimator : MonoBehaviour
    {
        private enum State
        {
            Undefined,
            Idle,
            FadeIn,
            FadeOut,
            Swap
        }

        private const float IdleTime = 3f;
        private const float SwapTime = 4f;
        private const float FadeTime = .5f;
        private State _currentState;

        [SerializeField] private SkeletonAnimation _anim;
        private Coroutine _swapAnimationStarter;
        private bool _animationEnabled;

        public void Init()
        {
            _currentState = State.Idle;
            FadeUpdate(0f);

            // Removing each handler before adding it stops repeated Init calls from subscribing
            // twice.
            Singleton<GameEventManager>.Instance.GameboardMouseLBDown -= StopAnimations;
            Singleton<GameEventManager>.Instance.GameboardMouseLBUp -= StartAnimations;
            Singleton<GameEventManager>.Instance.GameboardMouseLBDown += StopAnimations;
            Singleton<GameEventManager>.Instance.GameboardMouseLBUp += StartAnimations;
            
            Singleton<GameEventManager>.Instance.ShotCounterUpdatedAction -= CheckAnimationAvailable;
            Singleton<GameEventManager>.Instance.ShotCounterUpdatedAction += CheckAnimationAvailable;

            Singleton<GameEventManager>.Instance.LevelCompleteAction -= DisableAnimation;
            Singleton<GameEventManager>.Instance.LevelCompleteAction += DisableAnimation;
            Singleton<GameEventManager>.Instance.LevelReadyAction -= EnableAnimation;
            Singleton<GameEventManager>.Instance.LevelReadyAction += EnableAnimation;
        }

        private void EnableAnimation()
        {
            _animationEnabled = true;
            StartSwapAnimation();
        }

        private void DisableAnimation()
        {
            _animationEnabled = false;
            StopAllAnimations();
        }

        private void StartAnimations(Vector3 obj)
        {
            StartSwapAnimation();
        }

        private void StopAnimations(Vector3 obj)
        {
            StopSwapAnimation();
        }

        private void StartSwapAnimation()
        {
            // Uses the same threshold as CheckAnimationAvailable: one shot or fewer left, or a
            // disabled animation, means nothing starts.
            if (Singleton<ShotCounter>.Instance.GetCounter() <= 1 || !_animationEnabled)
            {
                return;
            }
            
            // Restarting the coroutine resets the idle wait to a full three seconds.
            if (_swapAnimationStarter != null)
            {
                StopCoroutine(_swapAnimationStarter);
            }

            _swapAnimationStarter = StartCoroutine(StartSwapAnimationCoroutine());
        }

        private void StopSwapAnimation()
        {
            // During the wait, stopping the coroutine is enough. In any other state, the running
            // fade is killed and replaced by a fade-out from the current alpha.
            if (_currentState == State.Idle && _swapAnimationStarter != null)
            {
                StopCoroutine(_swapAnimationStarter);
            }
            else
            {
                DOTween.Kill("swapFadeAnimation");
                StartFade(false);
            }
        }

        private System.Collections.IEnumerator StartSwapAnimationCoroutine()
        {
            yield return new WaitForSeconds(IdleTime);
            
            _anim.gameObject.SetActive(true);
            _anim.PlayAnim("Rotate");
            StartFade(true);
        }

        private void StartFade(bool fadeIn)
        {
            _currentState = fadeIn ? State.FadeIn : State.FadeOut;
            int to = fadeIn ? 1 : 0;
            // The duration scales with the distance left to travel. Fading in from 0 takes 0.5 s;
            // fading out from 0.6 takes 0.6 × 0.5 × 0.3 = 0.09 s; an alpha already at the target
            // gives zero.
            float time = Mathf.Abs((_anim.Skeleton.A - to) * FadeTime) * (fadeIn ? 1f : 0.3f);
            // Starting from the current alpha lets a fade-out take over partway through a fade-in
            // without a jump.
            DOTween.To(FadeUpdate, _anim.Skeleton.A, to, time).OnComplete(FadeComplete).SetId("swapFadeAnimation");
        }
        
      

        private void FadeComplete()
        {
            // The tween's float end value is compared within a tolerance. An alpha of 1 means a
            // fade-in just ended; any other value is treated as a finished fade-out.
            if (Math.Abs(_anim.Skeleton.A  - 1) < GameConsts.FloatTolerance)
            {
                StartSwapping();
            }
            else
            {
                DOTween.Kill("swapAnimation");
                _currentState = State.Idle;
                _anim.Skeleton.A = 0;
                _anim.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Hard stop for level complete, a low shot count and destroy. It kills both tween ids and
        /// the pending wait and hides the animation, but leaves _currentState unchanged.
        /// </summary>
        private void StopAllAnimations()
        {
            DOTween.Kill("swapAnimation");
            DOTween.Kill("swapFadeAnimation");
            if (_swapAnimationStarter != null)
            {
                StopCoroutine(_swapAnimationStarter);
            }

            _anim.Skeleton.A = 0f;
            _anim.gameObject.SetActive(false);
        }

        private void FadeUpdate(float value)
        {
            _anim.Skeleton.A = value;
        }

        private void StartSwapping()
        {
            _currentState = State.Swap;
            _anim.Skeleton.A = 1f;
        }

        private void CheckAnimationAvailable(int counter)
        {
            // Matches the GetCounter check in StartSwapAnimation, so the animation stops once
            // fewer than two shots remain.
            if (counter < 2)
            {
                StopAllAnimations();
            }
        }

        private void OnDestroy()
        {
            if (Singleton<GameEventManager>.Exist)
            {
                Singleton<GameEventManager>.Instance.GameboardMouseLBDown -= StopAnimations;
                Singleton<GameEventManager>.Instance.GameboardMouseLBUp -= StartAnimations;
                Singleton<GameEventManager>.Instance.ShotCounterUpdatedAction -= CheckAnimationAvailable;
                Singleton<GameEventManager>.Instance.LevelCompleteAction -= StopAllAnimations;
                Singleton<GameEventManager>.Instance.LevelReadyAction -= StartSwapAnimation;
                Singleton<GameEventManager>.Instance.LevelCompleteAction -= DisableAnimation;
                Singleton<GameEventManager>.Instance.LevelReadyAction -= EnableAnimation;
            }
            StopAllAnimations();
        }
    }
}
