/*
 * Shows a daily bonus window at most once per day of server time, and only once the player's last
 * completed level is above 4. Start loads the reward data prefab, hooks the view's events and
 * checks whether the window is due; the same check runs each time the application becomes active
 * again. When the check passes, the controller tracks reward-video availability and registers the
 * window with the show queue. The queue then calls OnStartDalyBonus, which reads the current set's
 * day reward and opens the window. Claiming applies that reward once, or twice after a watched
 * video, then stores today and logs the grant; hiding the window advances to the next reward,
 * restores the map music and releases the queue item.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.Time;
using CalveVel.Profile;
using BubbleBirds5.View;
using BubbleBirds5.Model;
using BubbleBirds5.Model.PowerUps;
using BubbleBirds5.Model.Permanents;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.View.DailyBonus;
using BubbleBirds5.View.Helpers;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.RewardVideo.Controller;
using BubbleBirds5.Queue;
using BubbleBirds5.Settings;

namespace BubbleBirds5.Controller.DailyBonus
{
    using CalveVel.View.Popups;

    public class DailyBonusController : CalveVel.Helpers.Singleton.Singleton<DailyBonusController>
    {
        /// <summary>
        /// Resources path of the prefab that carries the DataDailyBonuse component;
        /// CreateDataManager loads it only once.
        /// </summary>
        private const string pathObject = "PrefabData/DataRewardDailyBonuse";
        /// <summary>
        /// Its events are hooked in Start and unhooked in OnDestroy. ShowDailyWindow opens the
        /// instance returned by UIController instead.
        /// </summary>
        [SerializeField]
        private DailyBonusView _dailyBonusView;

        private DataDailyBonuse _dataReward;

        private int _currentDay;
        private DataDailyReward _currentBonus;
        /// <summary>
        /// Set only after a rewarded video completes for the current window. It selects factor 2 in
        /// OnClaimReward and is cleared when the next window starts.
        /// </summary>
        private bool _doubleBonus;
        private bool _needShow;
        /// <summary>
        /// The music that was playing before the window opened; StopBackgroundSound plays it again.
        /// </summary>
        private AudioClip _mapMusic;

        private void OnEnable()
        {
            GEvents.AddListener(new BubbleBirds5.Events.EventsManager<GlobalEvent>.EventDelegate<GE_Common.ChangeActiveApplication>(OnChangeActiveApplication));
        }

        private void OnDisable()
        {
            GEvents.RemoveListener(new BubbleBirds5.Events.EventsManager<GlobalEvent>.EventDelegate<GE_Common.ChangeActiveApplication>(OnChangeActiveApplication));
        }

        /// <summary>
        /// Becoming active re-runs the show check, so the bonus can appear after the day changed
        /// while the app was in the background.
        /// </summary>
        private void OnChangeActiveApplication(GE_Common.ChangeActiveApplication data)
        {
            if(data.isActive)
            {
                ShowDalyBonus();
            }
        }

        private bool _CanShowDoubleAward;
        /// <summary>
        /// True only while the last known reward-video state is ready. It is updated by the initial
        /// check and by state-change events.
        /// </summary>
        public bool CanShowDoubleAward { get { return _CanShowDoubleAward;}}
        
        /// <summary>
        /// Assigning false does nothing; only true adds the tutorial key to the profile.
        /// </summary>
        public bool IsCompleteTutorialDoubleReward
        {
            get { return PermanentSingleton<ProfileController>.Instance.Current.Tutorial.Contains("TutorialDoubleDailyBonuse"); }
            set { if (value) PermanentSingleton<ProfileController>.Instance.Current.Tutorial.AddStrip("TutorialDoubleDailyBonuse"); }
        }

        /// <summary>
        /// Counts whole days since DateTime's zero tick in localized server time. The int cast
        /// truncates, so 2.9 days counts as day 2 and the value steps once per day.
        /// </summary>
        private int CurDay
        {
            get
            {
                return (int)(PermanentSingleton<TimeManager>.Instance.LocalizeSeverTime.Subtract(new System.DateTime(0))).TotalDays;
            }
        }

        private int LastDayShowDailyBonuse
        {
            get
            {
                // When no key is stored, yesterday is written first so that a new player passes
                // the day comparison in NeedShowDailyBonus. After that write, the GetInt default
                // is not used.
                if (!ObscuredPrefs.HasKey("LastDayDailyBonus"))
                    LastDayShowDailyBonuse = CurDay - 1;

                return ObscuredPrefs.GetInt("LastDayDailyBonus", CurDay);
            }

            set
            {
                ObscuredPrefs.SetInt("LastDayDailyBonus", value);
                ObscuredPrefs.Save();
            }
        }

        /// <summary>
        /// Moving the stored day back by one makes CurDay greater again, so the bonus can show a
        /// second time on the same day.
        /// </summary>
        public void TestNextDay()
        {
            LastDayShowDailyBonuse -= 1;
        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Removes the ad-state listener that ShowDalyBonus adds, but only if the events singleton
        /// still exists.
        /// </summary>
        public override void Dispose()
        {
            if (PermanentSingleton<GEvents>.Exist)
            {
                GEvents.RemoveListener(new BubbleBirds5.Events.EventsManager<GlobalEvent>.EventDelegate<GE_RewardVideo.ChangeRewardVideoState>(OnChangeStateAd));
            }

            base.Dispose();
        }

        /// <summary>
        /// The data prefab must be loaded before ShowDalyBonus, because the queued callback reads
        /// the reward set from it.
        /// </summary>
        public void Start()
        {            
            CreateDataManager();

            _dailyBonusView.OnDoubleButtonClick += OnDoubleButtonClick;
            _dailyBonusView.OnClaimReward += OnClaimReward;
            _dailyBonusView.BeforeHide += OnHideDailyBonuseWindow;
                        
            ShowDalyBonus();
        }

        /// <summary>
        /// Called from Start and on each return to the app. When a show is due, it listens for
        /// ad-state changes, requests the current ad state and registers the window in the show
        /// queue under a fixed key with the value 12.
        /// </summary>
        private void ShowDalyBonus()
        {
            if (NeedShowDailyBonus())
            {
                GEvents.AddListener(new BubbleBirds5.Events.EventsManager<GlobalEvent>.EventDelegate<GE_RewardVideo.ChangeRewardVideoState>(OnChangeStateAd));
                PermanentSingleton<RewardVideoController>.Instance.CheckStateVideoAds(OnCompleteCheckAds);
                PermanentSingleton<ShowQueueController>.Instance.RegisterItem("keyQueueDailyBonuse", OnStartDalyBonus, 12);
            }
        }

        private void CreateDataManager()
        {
            // Instantiates the prefab only on the first call and parents it under this object, so
            // later calls reuse the same data component.
            if (_dataReward == null)
            {
                var prefabObj = Resources.Load(pathObject);
                GameObject instance = Instantiate(prefabObj) as GameObject;
                _dataReward = instance.GetComponent<DataDailyBonuse>();
                instance.transform.SetParent(transform);
            }
        }

        /// <summary>
        /// Both conditions must hold: a new server day (CurDay above the stored day) and a last
        /// completed level above 4. With no level progress the level counts as 0, which gives
        /// false. Example: stored day 100, CurDay 101 and last level 5 give true; last level 4
        /// gives false.
        /// </summary>
        private bool NeedShowDailyBonus()
        {
            var lastLevel = PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLastLevelProgress();
            int lastCompletedLevel = 0;
            if (lastLevel != null)
            {
                lastCompletedLevel = lastLevel.LevelNumber;
            }
            
            return CurDay > LastDayShowDailyBonuse && lastCompletedLevel > 4;
        }

        /// <summary>
        /// Invoked by the show queue. Reads the day index and the reward from the active set and
        /// clears the double flag before opening the window.
        /// </summary>
        private void OnStartDalyBonus(object data)
        {
            _currentDay = _dataReward.GetCurSetReward().CurDayReward;
            _currentBonus = _dataReward.GetCurSetReward().GetCurDayReward();
            _doubleBonus = false;
            ShowDailyWindow();
        }

        private void OnCompleteCheckAds(RewardVideoController.AdState val)
        {
            UdateStateDoubleAward(val);
        }

        private void OnChangeStateAd(GE_RewardVideo.ChangeRewardVideoState data)
        {
            UdateStateDoubleAward(data.state);
        }

        private void UdateStateDoubleAward(RewardVideoController.AdState val)
        {
            _CanShowDoubleAward = (val == RewardVideoController.AdState.ready);
        }

        private void ShowDailyWindow()
        {
            // The global already-shown flag is set first, even when the view is then not found and
            // the method returns early.
            GameplaySettings.DailyBonuse.IsAlreadyShowDailyBonuse = true;
           
            var dailyBonuseView = Singleton<UIController>.Instance.Get<DailyBonusView>();
            if (dailyBonuseView == null)
            {
                Debug.LogErrorFormat("No find DailyBonusView!!!");
                return;
            }
            
            dailyBonuseView.Show(new DailyBonusView.DailyBonuseParam
            {
                day = _currentDay,
                reward = _currentBonus,
            });

            Singleton<PopupAnimatedController>.Instance.Hide();

            PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.ShowWindow);

            // The current clip is saved before the bonus music starts, so OnHideDailyBonuseWindow
            // can restore it.
            _mapMusic = PermanentSingleton<AudioManager>.Instance.GetActiveClip();
            PermanentSingleton<AudioManager>.Instance.PlayMusic(AudioManager.ClipType.DailyBonusBackground);
        }

        /// <summary>
        /// Marks the double-reward tutorial done on the first time, hides the double button and
        /// claims straight away, so a watched video both doubles and collects the reward.
        /// </summary>
        private void RewardVideoComplete()
        {
            if (!IsCompleteTutorialDoubleReward)
                IsCompleteTutorialDoubleReward = true;

            _doubleBonus = true;
            _dailyBonusView.SetActiveDoubleButton(false);           
            OnClaimReward();
        }

        /// <summary>
        /// Runs from the view's BeforeHide event. It moves the set to the next day (and to the next
        /// set on wrap), restores the music and marks the queue item completed.
        /// </summary>
        private void OnHideDailyBonuseWindow()
        {
            SetNextReward();
            StopBackgroundSound();
            PermanentSingleton<ShowQueueController>.Instance.CompletedItem("keyQueueDailyBonuse");
        }

        private void OnDoubleButtonClick()
        {
            PermanentSingleton<global::Controller.AnalyticsController>.Instance.LogButtonClick("double_reward");
            PermanentSingleton<RewardVideoController>.Instance.StartVideo(OnSuccessShowVideo, OnFailShowVideo, "DailyBonus");
        }

        /// <summary>
        /// Applies the reward with factor 1, or 2 after a watched video, then hides the view.
        /// </summary>
        private void OnClaimReward()
        {
            ApplyBonus(_currentBonus, (!_doubleBonus) ? 1 : 2);
            _dailyBonusView.Hide();
        }

        private void OnSuccessShowVideo()
        {
            RewardVideoComplete();
        }

        /// <summary>
        /// SetNextReward reports a wrap past the set's last day, and only then does the data move
        /// on to the next set.
        /// </summary>
        private void SetNextReward()
        {   
            var set = _dataReward.GetCurSetReward();
            
            if (set.SetNextReward())
            {
                _dataReward.SetNextSet();
            }
        }

        /// <summary>
        /// noAds and noInited share one message. adsFail shows text only while the reward is not
        /// doubled. Any other state leaves the text empty, but the box is shown in every case.
        /// </summary>
        private void OnFailShowVideo(RewardVideoController.AdState val)
        {
            string msg = string.Empty;
            
            switch (val)
            {
            case RewardVideoController.AdState.noAds:
            case RewardVideoController.AdState.noInited:
                msg = GameplaySettings.VideoReward.MsgAdsNoAvaliable;
                    break;
            case RewardVideoController.AdState.adsFail:
                if (!_doubleBonus)
                    msg = GameplaySettings.VideoReward.MsgFailAds;
                    break;
            case RewardVideoController.AdState.noInternet:
                    msg = GameplaySettings.VideoReward.FailInternetConnection;
                    break;
            }
            MessageBox.Show(msg, MessageBox.ShowType.onTop, MessageBox.MessageBoxIcon.Info, MessageBox.MessageBoxButtons.Ok);
        }

        private void StopBackgroundSound()
        {
            if (PermanentSingleton<AudioManager>.Instance != null)
            {
                PermanentSingleton<AudioManager>.Instance.PlayMusic(_mapMusic);
            }
        }

        /// <summary>
        /// Scales the result of Reward.Copy() rather than the configured reward. Temporary rewards
        /// have their timer seconds multiplied and all others their count; for example, a 50-coin
        /// reward with factor 2 becomes 100.
        /// </summary>
        private void ApplyBonus(DataDailyReward dailyReward, int rewardFactor)
        {
            var newReward = dailyReward.Reward.Copy();

            if (newReward.IsTemporary)
                newReward.timerSec *= rewardFactor;
            else
                newReward.number *= rewardFactor;

            TimeSpan timerBefore = new TimeSpan(0);
            
            // The current amount and timer for this reward type are read before the reward is
            // applied, to give the analytics before value.
            int numberBefore = PermanentSingleton<RewardApplyController>.Instance.GetCurrentNumberReward(newReward.type, ref timerBefore);
            
            BaseReward rewardBefore = new BaseReward(newReward.type, numberBefore);
            rewardBefore.timer = timerBefore;

            PermanentSingleton<RewardApplyController>.Instance.ApplyReward(
                newReward,
                new InfoApplyReward { title = newReward.Name, description = string.Empty, orderShow = 90 });

            // The after state is computed as the before values plus the granted amount and timer,
            // not read back from the apply controller.
            BaseReward rewardAfter = new BaseReward(newReward.type, numberBefore + newReward.number);
            rewardAfter.timer = timerBefore + newReward.timer;

            _needShow = false;
            // Storing today makes NeedShowDailyBonus false until CurDay moves on.
            LastDayShowDailyBonuse = CurDay;

            LogEvent(dailyReward, rewardFactor, newReward, rewardBefore, rewardAfter);
        }

        private void LogEvent(DataDailyReward dailyReward, int rewardFactor, BaseReward rewardAmount, BaseReward rewardBefore, BaseReward rewardAfter)
        {
            string itemType = dailyReward.Reward.type.ToString();
            // Logs the configured, unscaled amount: the count for non-temporary rewards, or the
            // timer seconds cast to int for temporary ones. The day is sent 1-based, and the
            // double flag is true when the factor equals 2.
            int itemAmount = (!dailyReward.Reward.IsTemporary) ? dailyReward.Reward.number : (int)dailyReward.Reward.timerSec;

            PermanentSingleton<global::Controller.AnalyticsController>.Instance.LogDailyBonus(itemType, null, null, itemAmount, 0, (rewardFactor == 2), _currentDay + 1, rewardAmount, rewardBefore, rewardAfter);
        }

        private void OnDestroy()
        {
            if (_dailyBonusView != null)
            {
                _dailyBonusView.OnDoubleButtonClick -= OnDoubleButtonClick;
                _dailyBonusView.OnClaimReward -= OnClaimReward;
                _dailyBonusView.BeforeHide -= OnHideDailyBonuseWindow;
            }
        }

        /// <summary>
        /// Editor context-menu entry that refreshes the ad state and opens the window directly,
        /// bypassing the day and level check and the show queue.
        /// </summary>
        [ContextMenu("Test Show Daily")]
        public void TestShowDaily()
        {
            PermanentSingleton<RewardVideoController>.Instance.CheckStateVideoAds(OnCompleteCheckAds);

            OnStartDalyBonus(null);
        }
    }
}
