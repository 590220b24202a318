/*
 * Runs an idle loop for a Spine skeleton: each animation in _animationData is played once on track
 * 0, then a coroutine waits for its duration before choosing the next one. Picks are either
 * weighted-random by each entry's percent or sequential. An optional random pause between min and
 * max seconds can follow each one. Enabling the component starts the loop after a short or random
 * delay and subscribes HandleEvent to skeleton events. Disabling stops every coroutine and
 * unsubscribes. _waitCrt holds the single pending wait, and starting a new animation replaces it,
 * so derived classes can interrupt the idle loop with StopAnim and PlayAnim.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Spine;
using Spine.Unity;

namespace BubbleBirds5.SpineAnim
{
    public class SpineAnimManager : MonoBehaviour
    {
        #region SpineAnimation overrides

        /// <summary>
        /// One selectable animation: its Spine name and a relative weight used only by the
        /// weighted-random pick.
        /// </summary>
        [Serializable]
        public sealed class AnimData
        {
            public string nameAnim = string.Empty;
            /// <summary>
            /// Weights are relative, not true percentages: entries of 1 and 3 are chosen about 25%
            /// and 75% of the time.
            /// </summary>
            public float percent = 1f;
        }

        [SerializeField]
        private SkeletonAnimation _spineAnimation;

        [SerializeField]
        private bool _needDelay;

        [SerializeField]
        private float _timeDelayMin;

        [SerializeField]
        private float _timeDelayMax = 1f;

        [SerializeField]
        private bool _isRandomAnim = true;

        [SerializeField]
        private List<AnimData> _animationData = new List<AnimData>();

        /// <summary>
        /// Index of the last chosen entry; the sequential mode advances from it, so with 3 entries
        /// the first sequential pick is index 1, then 2, 0, 1 and so on.
        /// </summary>
        private AnimData _curAnim;

        private int _curNumAnim;

        /// <summary>
        /// Cached sum of the idle weights; OnEnable clears it so weights edited while disabled are
        /// summed again on the next weighted pick.
        /// </summary>
        private float? _totalPercent;

        /// <summary>
        /// The one outstanding wait (initial delay, animation duration or pause), kept so it can be
        /// cancelled before a new one is started.
        /// </summary>
        private Coroutine _waitCrt;

        private float TotalIdlePercent
        {
            get
            {
                if (!_totalPercent.HasValue)
                {
                    _totalPercent = GetTotalPercent(_animationData);
                }
                return _totalPercent.Value;
            }
        }

        /// <summary>
        /// Setting this toggles the component, which through OnEnable and OnDisable restarts or
        /// stops the idle loop.
        /// </summary>
        public bool IsEnable
        {
            get
            {
                return this.enabled;
            }
            set
            {
                this.enabled = value;
            }
        }

        private bool _isBlockAnim;

        #endregion

        #region MonoBehaviour
        private void Reset()
        {
            _spineAnimation = GetComponent<SkeletonAnimation>();
        }

        /// <summary>
        /// StopAllCoroutines drops any pending wait, so no callback fires while disabled.
        /// </summary>
        private void OnDisable()
        {
            StopAllCoroutines();

            if (_spineAnimation == null || _spineAnimation.AnimationState == null)
            {
                return;
            }

            // Removing the handler here pairs with the subscription in OnEnable, so repeated
            // enable/disable cycles never attach HandleEvent twice.
            _spineAnimation.AnimationState.Event -= HandleEvent;
        }

        protected virtual void OnEnable()
        {
            _totalPercent = null;

            // Without the delay option the first idle still waits 0.02 seconds.
            float timeDelay = _needDelay ? UnityEngine.Random.Range(_timeDelayMin, _timeDelayMax) : 0.02f;

            _waitCrt = StartCoroutine(WaitCoroutine(timeDelay, PlayNextAnimIdle));

            if (_spineAnimation == null || _spineAnimation.AnimationState == null)
            {
                return;
            }

            _spineAnimation.AnimationState.Event += HandleEvent;
        }

        /// <summary>
        /// Empty hook called for every Spine event on the skeleton while enabled; derived classes
        /// override it.
        /// </summary>
        protected virtual void HandleEvent(TrackEntry trackEntry, Spine.Event e)
        {
        }

        #endregion
        #region Private methods

        protected float GetTotalPercent(List<AnimData> animData)
        {
            float result = 0;
            foreach (var el in animData)
            {
                result += el.percent;
            }
            return result;
        }

        /// <summary>
        /// Any exception from choosing or starting an animation is only logged with the object's
        /// name; no new wait is scheduled in that case.
        /// </summary>
        protected void PlayNextAnimIdle()
        {
            try
            {
                _curAnim = GetAnim();

                PlayAnim(_curAnim, OnEndPlayAnimIdle);
            }
            catch
            {
                Debug.LogErrorFormat("Error play next anim: {0}", this.gameObject.name);
            }
        }

        /// <summary>
        /// Starts the named animation and schedules onComplete after its length. If the entry is
        /// null, only a warning is logged and nothing is scheduled, so an empty idle list leaves
        /// the loop stopped.
        /// </summary>
        protected void PlayAnim(AnimData _curAnim, Action onComplete)
        {
            if (_isBlockAnim)
            {
                return;
            }
            if (_curAnim != null)
            {
                // Stays 0 when the skeleton or the animation name is missing, so onComplete then
                // runs on the next wait almost at once.
                float duration = 0;
                PlayAnim(_curAnim.nameAnim, ref duration);

                if (_waitCrt != null)
                {
                    StopCoroutine(_waitCrt);
                }
                _waitCrt = StartCoroutine(WaitCoroutine(duration, onComplete));
            }
            else
            {
                Debug.LogWarning("Null anim data to " + gameObject.name);
            }
        }

        /// <summary>
        /// Weighted pick: draws a value between 0 and the total, then returns the first index whose
        /// running sum reaches it. Example: weights 1 and 3, total 4; a draw of 0.5 gives index 0,
        /// a draw of 2.7 passes sum 1 and reaches sum 4, giving index 1.
        /// </summary>
        protected int GetNumRandomAnim(List<AnimData> anims, float totalPercent)
        {
            float weight = UnityEngine.Random.Range(0, totalPercent);
            float sum = 0;

            for (int i = 0; i < anims.Count; i++)
            {
                AnimData animData = anims[i];

                sum += animData.percent;

                if (weight <= sum)
                {
                    return i;
                }
            }

            // Reached only if the draw exceeds every running sum; the last index is then returned.
            return anims.Count - 1;
        }

        protected void StopAnim()
        {
            if (_waitCrt != null)
            {
                StopCoroutine(_waitCrt);
            }
        }

        /// <summary>
        /// Called when an idle animation's duration has elapsed. It either chains the next idle
        /// directly or waits a random pause first.
        /// </summary>
        private void OnEndPlayAnimIdle()
        {
            bool needDelay = _needDelay;
            float timeDelay = 0f;
            if (needDelay)
            {
                if (_timeDelayMax > _timeDelayMin)
                {
                    timeDelay = UnityEngine.Random.Range(_timeDelayMin, _timeDelayMax);
                }
                else
                {
                    // A max not greater than min turns the pause off rather than drawing from an
                    // empty range.
                    needDelay = false;
                }
            }

            if (!needDelay)
            {
                PlayNextAnimIdle();
            }
            else
            {
                StopAnim();
                _waitCrt = StartCoroutine(WaitCoroutine(timeDelay, PlayNextAnimIdle));
            }
        }

        private IEnumerator WaitCoroutine(float timer, Action callback)
        {
            yield return new WaitForSeconds(timer);

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Returns null for an empty list. Otherwise it records the chosen index so sequential mode
        /// continues from it.
        /// </summary>
        private AnimData GetAnim()
        {
            int result = 0;

            if (_animationData.Count == 0)
            {
                return null;
            }

            if (_isRandomAnim)
            {
                result = GetNumRandomAnim(_animationData, TotalIdlePercent);
            }
            else
            {
                result = GetNumNextAnim();
            }

            _curNumAnim = result;

            return _animationData[result];
        }

        private int GetNumNextAnim()
        {
            int result = _curNumAnim + 1;
            if (result >= _animationData.Count)
                result = 0;

            return result;
        }

        /// <summary>
        /// Puts the animation on track 0 without looping, replacing what was playing there, and
        /// reports its length through duration.
        /// </summary>
        private void PlayAnim(string anim, ref float duration)
        {
            if (_spineAnimation == null)
            {
                duration = 0;
                return;
            }

            Spine.Animation animation = _spineAnimation.skeleton.Data.FindAnimation(anim);

            if (animation != null)
            {
                duration = animation.Duration;
                _spineAnimation.state.SetAnimation(0, anim, false);
            }
        }
        #endregion
    }
}
