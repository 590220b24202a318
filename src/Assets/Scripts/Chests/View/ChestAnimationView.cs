/*
 * Plays chest animations on a Spine skeleton and, while idle play is on, loops through random
 * closed-chest idle clips with a random pause between them. StartIdleAnimation sets a flag and
 * starts the chain: play a clip on track 0, wait its duration with a UniRx timer, wait a random
 * pause, then play another clip. StopPlayIdleAnimation clears the flag and disposes both pending
 * timers, which ends the chain. Single clips from StartAnimation touch neither the flag nor the
 * timers.
 */
using System;
using Spine.Unity;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Chests.View {
    public class ChestAnimationView : MonoBehaviour{
        
        #region SerializedPrivate Members

        [SerializeField]
        private SkeletonAnimation _chestAnimation;

        [SerializeField]
        private string[] _chestCloseIdleAnimations;

        [SerializeField]
        private string _chestOpenIdleAnimation;

        /// <summary>
        /// Bounds in seconds for the pause between idle clips; with the defaults each pause falls
        /// between 0.5 and 2.0 seconds.
        /// </summary>
        [SerializeField]
        private float _timeOutBetweenIdleAnimationMin = 0.5f;

        [SerializeField]
        private float _timeOutBetweenIdleAnimationMax = 2.0f;

        #endregion
        
        #region Private Members

        /// <summary>
        /// Timer waiting for the current idle clip to finish; _timeoutDisposable below is the timer
        /// for the pause that follows it.
        /// </summary>
        private IDisposable _playRandomDisposable;
        private IDisposable _timeoutDisposable;
        /// <summary>
        /// Checked at each step of the idle chain, so clearing it stops the loop even if a timer
        /// callback still arrives.
        /// </summary>
        private bool _needPlayIdleAnimation;
        private bool _enableLog = false;

        #endregion
        
        #region MonoBehaviour

        private void Start() {
        }

        private void Update() {
        }

        #endregion

        #region Public Methods

        public void StartIdleAnimation() {
            _needPlayIdleAnimation = true;
            StartPlayRandomAnimation();
        }

        public void StopPlayIdleAnimation() {
            _needPlayIdleAnimation = false;
            StopPlayAnimation();
        }

        public void StartAnimation(string animationName) {
            PlayChestAnimation(animationName);
        }
        
        public void StartChesOpenIdle() {
            StartAnimation(_chestOpenIdleAnimation);
        }

        #endregion
        
        #region Private Methods

        private void OnDestroy() {
            if (_playRandomDisposable != null) {
                _playRandomDisposable.Dispose();
            }
            if (_timeoutDisposable != null) {
                _timeoutDisposable.Dispose();
            }
        }

        /// <summary>
        /// A clip name missing from the skeleton data ends the chain here, with no timer set and no
        /// retry.
        /// </summary>
        private void StartPlayRandomAnimation() {
            if (!_needPlayIdleAnimation) {
                return;
            }
            var animationName = GetAnimationName();
            var chestAnimation = GetAnimation(animationName);
            if (chestAnimation == null) {
                return;
            }
            var chestAnimationDuration = chestAnimation.Duration;
            _chestAnimation.state.SetAnimation(0, chestAnimation, false);
            if (_enableLog) {
                Debug.LogFormat("[{0}] StartPlayRandomAnimation - OK, animation: {1}", GetType().Name, animationName);
            }
            // The clip is set with loop false, so this timer over its duration is what marks its
            // end; e.g. a 1.2 s clip schedules OnAnimationEndHandle 1.2 s later.
            _playRandomDisposable = Observable.Timer (TimeSpan.FromSeconds (chestAnimationDuration))
                .Subscribe (_ => {
                    OnAnimationEndHandle();
                });
        }

        private void PlayChestAnimation(string animationName) {
            var animation = GetAnimation(animationName);
            if (animation == null) { 
                return;
            }
            _chestAnimation.state.SetAnimation(0, animation, false);
            if (_enableLog) {
                Debug.LogFormat("[{0}] PlayChestAnimation - OK, animation: {1}", GetType().Name, animationName);
            }
        }

        private void OnAnimationEndHandle() {
            _playRandomDisposable.Dispose();
            if (!_needPlayIdleAnimation) {
                return;
            }
            StartTimeout();
        }

        private float GetTimeoutBetweenAnimation() {
            // Float Random.Range includes both bounds, so the pause can equal either limit.
            var timeout = Random.Range(_timeOutBetweenIdleAnimationMin, _timeOutBetweenIdleAnimationMax);
            return timeout;
        }
        
        private void StartTimeout() {
            var timeout = GetTimeoutBetweenAnimation();
            _timeoutDisposable = Observable.Timer (TimeSpan.FromSeconds (timeout))
                .Subscribe (_ => {
                    HandleTimeout();
                });
        }

        private void HandleTimeout() {
            _timeoutDisposable.Dispose();
            StartPlayRandomAnimation();
        }

        private string GetAnimationName() {
            // Integer Random.Range excludes its upper bound, so with 3 names the index is 0, 1 or
            // 2.
            var index = Random.Range(0, _chestCloseIdleAnimations.Length);
            var animationName = _chestCloseIdleAnimations[index];
            return animationName;
        }
        
        private Spine.Animation GetAnimation(string animationName) {
            var chestAnimation = _chestAnimation.skeleton.data.FindAnimation(animationName);
            return chestAnimation;
        }
        
        private void StopPlayAnimation() {
            if (_playRandomDisposable != null) {
                _playRandomDisposable.Dispose();
            }
            if (_timeoutDisposable != null) {
                _timeoutDisposable.Dispose();
            }
        }

        #endregion


    }
}
