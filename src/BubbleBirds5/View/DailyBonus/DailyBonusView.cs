/*
 * Runs the daily-bonus window for a given day index and reward in three animator steps. Step one
 * shows the duck, the five-day strip and the count the player already holds. Tapping the button or
 * the duck plays the duck's open animation and then moves to step two, which after a delay plays
 * the egg animation and then moves to step three with the claim, close and optional double
 * buttons. Claim, close and double only invoke the public actions set by callers, so granting the
 * reward happens elsewhere. Hiding stops all coroutines before BeforeHide runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.View.Window;
using BubbleBirds5.Controller.DailyBonus;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.SpineAnim;
using Spine.Unity;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.Time;

namespace BubbleBirds5.View.DailyBonus 
{
    //-----------------------------------------------------------------------------
    public class DailyBonusView : BaseWindow<DailyBonusView.DailyBonuseParam>
    {
        /// <summary>
        /// day is reduced modulo 5 in SetDay, and reward supplies what the award views and the
        /// held-count view show.
        /// </summary>
        public class DailyBonuseParam : DefaultWindowParam
        {
            public int day;
            public DataDailyReward reward;

        }
        //-----------------------------------------------------------------------------
        // Constants
        public enum StateDailyAward { none, step1, step2, step3 };
        /// <summary>
        /// These must match the transition animator's trigger names; KEY_DUCK_OPEN must match an
        /// animation on the duck skeleton.
        /// </summary>
        public static String KEY_STEP1 = "Step_1"; 
        public static String KEY_STEP2 = "Step_2";
        public static String KEY_STEP3 = "Step_3";
        public static String KEY_DUCK_OPEN = "duck_fun";
        //-----------------------------------------------------------------------------
        // Events
        public System.Action OnDoubleButtonClick;
        public System.Action OnClaimReward;
        public Action BeforeHide;
        
        [SerializeField] private TweenAlpha _backAnim;
        [SerializeField] private Animator _transitionAnimator;
        [SerializeField] private SkeletonAnimation _animEgg;
        [SerializeField] private SkeletonAnimation _animDuck;
        [SerializeField] private SpineAnimManager _animDuckManager;
        [SerializeField] private DailyBonuseAwardView[] _rewardItems;
        [SerializeField] private GameObject _objMsgDouble;
        [SerializeField] private UIButton _doubleButton;
        [SerializeField] private UIButton _btnShowAward;
        [SerializeField] private UIEventTrigger _areaDuckForShowAward;
        [SerializeField] private UIButton _btnClaimAward;
        [SerializeField] private UIButton _btnClose;
        [SerializeField] private UILabel _lbNameAward;
        [SerializeField] private float _delayBeforShowEgg = 1.0f;
        [SerializeField] private UITable _gridBtnStep3;
        [SerializeField] private GameObject _objTutorialDoubleReward;
        [SerializeField] private BaseRewardView _currentItemCount;
        [SerializeField] private UIEventTrigger _eventBack;
        [SerializeField] private DayItemView[] _dayItem;

        private StateDailyAward _curStateShowAward = StateDailyAward.none;
        private bool _skipWaitActive = false;
        /// <summary>
        /// Keeps the step-two coroutine handle so StartStep3 can stop it.
        /// </summary>
        private Coroutine _crtWaitOpenStep2;
        private Action _onClickBack;
        private bool _isInited = false;
        //-----------------------------------------------------------------------------
        public void SetActiveDoubleButton(bool isActive)
        {
            NGUITools.SetActive(_doubleButton.gameObject, isActive);
        }

        protected override void OnPreShowWindow(DailyBonuseParam data)
        {
            // InitView is guarded, so showing the window many times adds click listeners only
            // once.
            InitView();

            // ShowSingleAward hid these on the previous run, so each show turns them back on.
            NGUITools.SetActive(_btnShowAward.gameObject, true);
            NGUITools.SetActive (_areaDuckForShowAward.gameObject, true);
            for (int i = 0; i < _dayItem.Length; ++i)
            {
                // Only the fifth day cell, index 4, gets the best-reward mark.
                _dayItem[i].SetMarkBestReward(i == 4);
            }
            SetDay(Parameters.day);
            base.OnPreShowWindow(data);
        }

        protected override void OnAfterShowWindow(DailyBonuseParam data)
        {
            // Step one waits until the window has finished showing.
            StartStep1();
            base.OnAfterShowWindow(data);
        }

        protected override void OnBeforeHide()
        {
            // Stopping the coroutines here keeps a pending step two or egg animation from moving
            // to step three after the window has started hiding.
            StopAllCoroutines();

            if (BeforeHide != null)
            {
                BeforeHide();
            }

			base.OnBeforeHide();
        }

		//-----------------------------------------------------------------------------
		// Костыль чтобы инициализировать на старте, если нет необходимости показывать

		private void Start()
		{
			InitView();
		}

        /// <summary>
        /// Start and OnPreShowWindow both call this, and the _isInited flag keeps whichever runs
        /// second from registering the listeners again.
        /// </summary>
        void InitView()
        {
            if (_isInited == false)
            {
                _isInited = true;
                _doubleButton.onClick.Add(new EventDelegate(DoubleButtonClick));
                _btnShowAward.onClick.Add(new EventDelegate(ShowSingleAward));
                _areaDuckForShowAward.onClick.Add(new EventDelegate(ShowSingleAward));
                _btnClaimAward.onClick.Add(new EventDelegate(GiveAward));
                // Close goes through the same handler as claim, so closing the window also raises
                // OnClaimReward.
                _btnClose.onClick.Add(new EventDelegate(GiveAward));
                _eventBack.onClick.Add(new EventDelegate(OnTapBackAward));

                for (int i = 0; i < _dayItem.Length; ++i)
                {
                    // Day cells are numbered from 1, which is the range SetDay compares against.
                    _dayItem[i].InitItem(i + 1);
                }
            }
        }
		//-----------------------------------------------------------------------------
        void StartStep1()
        {
            // Turning the anim manager back on lets the duck's idle animation run again after the
            // previous open.
            _onClickBack = null;
            _animDuckManager.enabled = true;
            _curStateShowAward = StateDailyAward.step1;
            _transitionAnimator.SetTrigger(KEY_STEP1);
            NGUITools.SetActive(_btnShowAward.gameObject, true);
            NGUITools.SetActive(_areaDuckForShowAward.gameObject, true);

            BaseReward data = null;
            // Награда за день
            foreach (DailyBonuseAwardView award in _rewardItems)
            {
                // Every award view gets the same reward, and data stays null only when there are
                // no award views, which skips the held-count update.
                data = Parameters.reward.Reward;
                award.Init (Parameters.reward.Reward);
            }
            // предыдущая информация о количесвтве ресурса 
            if (data != null)
            {
                BaseReward prevRewardData = GetProfileItemValue(data.type);
                _currentItemCount.SetReward(prevRewardData, null);
                _lbNameAward.text = data.Name;
            }
        }

		//-----------------------------------------------------------------------------
        BaseReward GetProfileItemValue(TypeReward type)
		{
			// данные до того как будем показывать анимацию награды
			BaseReward prevRewardData = new BaseReward(type, 0);
			// Builds a reward of the given type holding the amount the player has now, taking the
			// timer back through the ref argument, and shows it in the count view. It is read
			// before any reward animation, so it is the count before claiming.
			TimeSpan timer = TimeSpan.Zero;
			prevRewardData.number = PermanentSingleton<RewardApplyController>.Instance.GetCurrentNumberReward (type, ref timer);
			prevRewardData.timer = timer;

			_currentItemCount.SetReward(prevRewardData, null);
			return prevRewardData;
		}

		//-----------------------------------------------------------------------------
        void ShowSingleAward()
        {
            NGUITools.SetActive(_btnShowAward.gameObject, false);
            NGUITools.SetActive(_areaDuckForShowAward.gameObject, false);
            StartCoroutine(TranslateStep2Coroutine());
        }
        
		//-----------------------------------------------------------------------------
        IEnumerator TranslateStep2Coroutine()
        {
            float duration = 0.0f;

            // The anim manager is turned off first so it cannot override the open animation, and
            // the one-frame yield lets that take effect before playing.
            _animDuckManager.enabled = false;

            yield return null;
            
            _animDuck.PlayAnim(KEY_DUCK_OPEN, out duration);
            
            // Step two starts 0.4 s before the open animation ends, never with a negative wait; a
            // 1.2 s animation gives a 0.8 s wait.
            float timeSmoothStep2 = Mathf.Max(0, duration - 0.4f);
            yield return new WaitForSeconds(timeSmoothStep2);
			
			StartStep2();
		}

		//-----------------------------------------------------------------------------
		void StartStep2()
		{
            _curStateShowAward = StateDailyAward.step2;
			_transitionAnimator.SetTrigger(KEY_STEP2);
			_crtWaitOpenStep2 = StartCoroutine(AutoShowAward());
		}
		//-----------------------------------------------------------------------------
		IEnumerator AutoShowAward()
		{
            // Waits the configured delay (1 s by default), then the whole egg animation, before
            // moving to step three.
            yield return new WaitForSeconds(_delayBeforShowEgg);

			float duration = 0f;
			_animEgg.PlayAnim ("egg_show", out duration);
            yield return new WaitForSeconds(duration);

			StartStep3();
		}
		
		//-----------------------------------------------------------------------------
		void StartStep3()
		{
            _onClickBack = null;
            _curStateShowAward = StateDailyAward.step3;
			// Stops the auto-show coroutine if it is still pending.
			if (_crtWaitOpenStep2 != null)
			{
				StopCoroutine(_crtWaitOpenStep2);
			}
			_transitionAnimator.SetTrigger(KEY_STEP3);
            
            // The message and the tutorial follow the double button's own active state; the
            // tutorial appears only while its tutorial is not yet complete.
            NGUITools.SetActive(_doubleButton.gameObject, Singleton<DailyBonusController>.Instance.CanShowDoubleAward);
            
            NGUITools.SetActive(_objMsgDouble, _doubleButton.gameObject.activeSelf);

            NGUITools.SetActive(_objTutorialDoubleReward, _doubleButton.gameObject.activeSelf && !Singleton<DailyBonusController>.Instance.IsCompleteTutorialDoubleReward);

            // Asks the table to lay out the buttons again, since their visibility has just
            // changed.
            _gridBtnStep3.repositionNow = true;
        } 

		//-----------------------------------------------------------------------------
        void DoubleButtonClick()
        {
            if (OnDoubleButtonClick != null)
            {
                OnDoubleButtonClick();
            }
        }

		//-----------------------------------------------------------------------------
        void GiveAward()
        {
            if (OnClaimReward != null)
            {
                 OnClaimReward();
            }
        }

		//-----------------------------------------------------------------------------
        void SetDay(int day)
        {
            // Maps any day index onto 1 to 5: day 7 becomes 3, so days 1 and 2 are Completed, 3 is
            // Current, and 4 and 5 are Opened. In C# a negative remainder stays negative, so day
            // -1 becomes 0 and marks every cell Opened.
            day = day % 5 + 1;
            for (int i = 0; i < _dayItem.Length; ++i)
            {
                if (_dayItem[i].CurDay < day)
                {
                    _dayItem[i].SetState(DayItemView.DayChestState.Completed);
                }
                else if (_dayItem[i].CurDay == day)
                {
                    _dayItem[i].SetState(DayItemView.DayChestState.Current);
                }
                else
                {
                    _dayItem[i].SetState(DayItemView.DayChestState.Opened);
                }
            }
        }

        void OnTapBackAward()
        {
            if (_onClickBack != null)
            {
                _onClickBack();
            }
        }
    }
}
