/*
 * Drives the Spine animation of an animal game element on top of AnimatorBase's state and
 * callbacks. OnInitAnimator resets its flags, subscribes to visibility changes, sums the
 * wait-animation weights, stores the parameters and plays the default pose. StartAnimation maps
 * destruction-like types to the free sequence: a score effect, a tweened flight to the goal
 * center, and completion when the flight ends. Init and idle start one weighted random wait
 * animation and complete at once. Visibility gates wait animations, and the first time they become
 * allowed after init, the default pose is replayed once.
 */
using BubbleBirds5.SpineAnim;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Spine.Unity;
using DG.Tweening;

namespace BubbleBirds5.Game
{
    public class AnimalAnimator : AnimatorBase
    {
        #region Declaration

        public enum TypeAnimalAnim
        {
            blink,
            escape,
            fear,
            free,
            normal
        }

        /// <summary>
        /// CurrentAnimal is what PlayAnimalFreeAnimation hands to SetDropParent when the free
        /// sequence starts.
        /// </summary>
        public class ParamAnim
        {
            public GameElementAnimal CurrentAnimal;

            public BubbleBirds5.Model.Game.Animal.AnimalType SubType = BubbleBirds5.Model.Game.Animal.AnimalType.Dog;
        }

        /// <summary>
        /// percent is a relative weight, not a share of 100. OnInitAnimator sums the weights, and
        /// GetNextAnimWait compares a random draw against their running total.
        /// </summary>
        [System.Serializable]
        public sealed class WaitAnimProbability
        {
            public TypeAnimalAnim anim;
            public float percent = 1f;
        }

        [SerializeField]
        private SkeletonAnimation _animAnimal;

        [SerializeField]
        private List<WaitAnimProbability> _waitAnimProbabilities = new List<WaitAnimProbability>();
        /// <summary>
        /// Recomputed on every OnInitAnimator call. It stays at 1 until then.
        /// </summary>
        private float _totalPercentAnimWait = 1f;

        [SerializeField]
        private CheckVisibleObject _visibleManager;

        private ParamAnim _curParam = new ParamAnim();

        private Coroutine _crtAnimWait;
        private bool _isCanPlayWaitAnim = true;

        /// <summary>
        /// Setting this to true before the show pose has played triggers OnShowInit. Both
        /// OnInitAnimator and visibility changes pass through this setter.
        /// </summary>
        private bool IsCanPlayWaitAnim
        {
            get
            { return _isCanPlayWaitAnim; }
            set
            {
                _isCanPlayWaitAnim = value;
                if (!_isShowInited && _isCanPlayWaitAnim)
                    OnShowInit();
            }
        }

        /// <summary>
        /// PlayAnim looks these names up in the skeleton data and plays nothing if a name is
        /// absent.
        /// </summary>
        private Dictionary<TypeAnimalAnim, string> _nameAnim = new Dictionary<TypeAnimalAnim, string>()
        {
            {TypeAnimalAnim.blink, "blink"},
            {TypeAnimalAnim.escape, "escape"},
            {TypeAnimalAnim.fear, "fear"},
            {TypeAnimalAnim.free, "free"},
            {TypeAnimalAnim.normal, "default"},
        };

        /// <summary>
        /// Both the scale-up duration and the delay before the flight starts, in seconds.
        /// </summary>
        private const float PauseTime = 0.5f;
        /// <summary>
        /// Wait time used instead of the clip duration when the wait pick is normal.
        /// </summary>
        private const float _lenghtAnimDefault = 0.1f;

        /// <summary>
        /// _isPlayFreeAnim is set when the free sequence starts and _isEndFreeAnim when its flight
        /// tween completes. Together they let repeated requests avoid starting the sequence again.
        /// </summary>
        private bool _isPlayFreeAnim;
        private bool _isEndFreeAnim;

        private bool _isFirstMove;

        private bool _isShowInited;

        #endregion
        private AnimSubTypeDefault CurrentTypeAnim { get { return ConvertAnimType(CurrentAnimation); } }

        public override AnimSourceType SourceTypeAnim { get { return AnimSourceType.common; } }

        /// <summary>
        /// Enum.ToObject accepts integers that have no named member, so such values reach the
        /// switch below and take its default branch.
        /// </summary>
        protected AnimSubTypeDefault ConvertAnimType(int typeAnim)
        {
            return (AnimSubTypeDefault)ConvertType<AnimSubTypeDefault>(typeAnim);
        }

        public override void OnInitAnimator(object data = null)
        {
            // Resetting these lets a re-initialized animator play the free sequence and the show
            // pose again.
            _isShowInited = false;
            _isPlayFreeAnim = false;
            _isEndFreeAnim = false;

            if (_visibleManager == null)
                _visibleManager = GetComponent<CheckVisibleObject>();

            if (_visibleManager != null)
            {
                // Removing before adding keeps repeated initialization from registering the
                // handler twice.
                _visibleManager.OnChangeVisible -= OnChangeVisible;
                _visibleManager.OnChangeVisible += OnChangeVisible;
                // Assigning through the property plays the show pose at once if the object is
                // already visible.
                IsCanPlayWaitAnim = _visibleManager.IsVisible;
            }

            // Example: weights blink 1, fear 2, normal 1 give a total of 4.
            _totalPercentAnimWait = 0f;
            foreach (var probability in _waitAnimProbabilities)
                _totalPercentAnimWait += probability.percent;

            // With null data the previous _curParam is kept.
            if (data != null)
            {
                _curParam = data as ParamAnim;
                base.OnInitAnimator(_curParam);
            }
            else
            {
                base.OnInitAnimator(null);
            }

            // Plays the default pose regardless of visibility. OnShowInit may play it once more
            // later.
            var normalAnim = _nameAnim[TypeAnimalAnim.normal];
            float durationAnim = 0f;
            PlayAnim(normalAnim, ref durationAnim);
        }

        public override void StartAnimation(int animationType, object data)
        {
            // Calling the base first sets Play state and fires the play callback before any branch
            // below can complete the animation.
            base.StartAnimation(animationType, data);

            switch (ConvertAnimType(animationType))
            {
                case AnimSubTypeDefault.blowUp:
                case AnimSubTypeDefault.finalAnimation:
                case AnimSubTypeDefault.drop:
                case AnimSubTypeDefault.match:
                case AnimSubTypeDefault.fastDestroy:
                    PlayAnimalFreeAnimation();
                    break;
                case AnimSubTypeDefault.init:
                case AnimSubTypeDefault.idle:
                    // The wait animation runs in a coroutine while completion is reported right
                    // away, so init and idle never wait for the clip.
                    PlayAnimalWaitAnimation(null);
                    CompleteAnimation();
                    break;
                default:
                    CompleteAnimation();
                    break;
            }
        }

        #region Free and Wait Animation

        private void PlayAnimalFreeAnimation()
        {
            // A repeat request completes immediately only if the flight has already ended.
            // Otherwise the flight tween's OnComplete reports completion.
            if (_isPlayFreeAnim)
            {
                if (_isEndFreeAnim)
                    CompleteAnimation();
                return;
            }
            _isPlayFreeAnim = true;

            var args = new System.Collections.Hashtable();
            args.Add("score", ScoreConsts.AnimalBonus);
            args.Add("textColor", Color.white);
            Singleton<GameElementEffects>.Instance.PlayEffect(AnimationType.ScoreAnimation, this.transform.position, null, args);

            Singleton<GameUtils>.Instance.SetDropParent(_curParam.CurrentAnimal);

            var trCurAnimal = gameObject.transform;
            trCurAnimal.position += new Vector3(0, 0, -20f);
            trCurAnimal.parent = transform.parent;

            float animationLength = 0f;
            PlayAnim(_nameAnim[TypeAnimalAnim.free], ref animationLength);

            Vector2 goalCenter = Singleton<GameUtils>.Instance.GetGoalCenter();
            // The duration scales with distance, and z counts because the goal becomes a Vector3
            // with z 0. Example: an animal at (0, 0, -20) with the goal at (0, 10) gives 1.5 ×
            // √500 / 10 ≈ 3.35 s.
            float moveDuration = Vector3.Distance(trCurAnimal.position, goalCenter);
            moveDuration = 1.5f * moveDuration / Vector3.Distance(Vector3.zero, goalCenter);
            // Timeline: grow to 1.3 over PauseTime, then fly with InCubic easing. The shrink to
            // 0.3 starts at 65% of the flight and lasts 35%, so both end together. For
            // moveDuration 1.5, the shrink runs from 1.475 s to 2.0 s, the same end as the flight
            // at 0.5 + 1.5.
            trCurAnimal.DOScale(new Vector3(1.3f, 1.3f, trCurAnimal.localScale.z), PauseTime);
            trCurAnimal.DOMove(new Vector3(goalCenter.x, goalCenter.y, trCurAnimal.localPosition.z), moveDuration).SetDelay(PauseTime).OnComplete(OnCompletedFreeAnim).SetEase(Ease.InCubic);
            trCurAnimal.DOScale(new Vector3(0.3f, 0.3f, trCurAnimal.localScale.z), moveDuration * 0.35f).SetDelay(moveDuration * 0.65f + PauseTime);
        }
        /// <summary>
        /// Recording the end lets later repeat requests complete immediately.
        /// </summary>
        private void OnCompletedFreeAnim()
        {
            _isEndFreeAnim = true;
            CompleteAnimation();
        }

        private void PlayAnimalWaitAnimation(System.Action callback)
        {
            // Without entries nothing starts, which also keeps GetNextAnimWait from indexing an
            // empty list.
            if (_waitAnimProbabilities == null || _waitAnimProbabilities.Count == 0)
                return;
            // Stops any previous wait coroutine so only one drives the skeleton at a time.
            StopAnimalWaitAnimation();
            _crtAnimWait = StartCoroutine(RandomizeWaitAnim(callback));
        }
        /// <summary>
        /// Plays a single clip rather than a loop. When the object cannot play wait animations, it
        /// only runs the callback, synchronously inside StartCoroutine.
        /// </summary>
        private IEnumerator RandomizeWaitAnim(System.Action callback)
        {
            if (IsCanPlayWaitAnim && _animAnimal != null)
            {
                TypeAnimalAnim typeWaitAnim = GetNextAnimWait();
                var curNameAnim = _nameAnim[typeWaitAnim];

                float durationAnim = 0f;
                // durationAnim stays 0 if the clip name is not in the skeleton.
                PlayAnim(curNameAnim, ref durationAnim);

                if (typeWaitAnim == TypeAnimalAnim.normal)
                    yield return new WaitForSeconds(_lenghtAnimDefault); // for default anim without loop
                else
                    yield return new WaitForSeconds(durationAnim);
            }
            if (callback != null) callback();
        }

        private void StopAnimalWaitAnimation()
        {
            if (_crtAnimWait != null)
                StopCoroutine(_crtAnimWait);
        }

        private TypeAnimalAnim GetNextAnimWait()
        {
            // Weighted pick. With weights [1, 2, 1] and a draw of 2.5, the running totals are 1
            // then 3, so fear is chosen. The fallback after the loop covers a float sum that ends
            // just below the draw.
            float changeValue = UnityEngine.Random.Range(0f, _totalPercentAnimWait);
            float totalPercent = 0f;

            for (int i = 0; i < _waitAnimProbabilities.Count; i++)
            {
                var anim = _waitAnimProbabilities[i];
                totalPercent += anim.percent;

                if (changeValue <= totalPercent)
                {
                    return anim.anim;
                }
            }
            return _waitAnimProbabilities[_waitAnimProbabilities.Count - 1].anim;
        }
        #endregion

        #region Work with Spine Animation
        private void PlayAnim(string anim, ref float duration)
        {
            if (_animAnimal == null)
            {
                duration = 0f;
                return;
            }

            var animData = _animAnimal.skeleton.Data.FindAnimation(anim);
            if (animData != null)
            {
                duration = animData.Duration;
                // Replaces whatever plays on track 0, without looping.
                _animAnimal.state.SetAnimation(0, anim, false);
            }
        }
        #endregion

        private void OnChangeVisible(bool val)
        {
            IsCanPlayWaitAnim = val;
        }




        #region ShowInit Animation
        /// <summary>
        /// Runs at most once per OnInitAnimator, because only that method clears _isShowInited.
        /// </summary>
        void OnShowInit()
        {
            if (_isShowInited)
                return;
            _isShowInited = true;

            var normalAnim = _nameAnim[TypeAnimalAnim.normal];
            float durationAnim = 0f;
            PlayAnim(normalAnim, ref durationAnim);
        }
        #endregion
    }
}
