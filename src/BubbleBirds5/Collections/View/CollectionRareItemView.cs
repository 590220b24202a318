/*
 * Collection item view with a lucky-box button controlled by the shared "keyTimerBox" countdown
 * and by rewarded video ads. While the timer is waiting, the locked box, the locked animation and
 * a disabled button are shown. Otherwise the active box and the idle animation show, and the
 * button is enabled. A click during the countdown only shows a wait message. Otherwise it checks
 * ad availability, asks for confirmation and starts the video. Success opens the ads reward
 * window, and failure shows a message. Global events refresh the label or the visuals while the
 * object is enabled.
 */
using BubbleBirds5.Controller;
using BubbleBirds5.Events;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Logger;
using BubbleBirds5.RewardAds.View;
using BubbleBirds5.RewardVideo.Controller;
using BubbleBirds5.Settings;
using BubbleBirds5.TimerItems.Logic;
using BubbleBirds5.View.Helpers;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.Time;

namespace BubbleBirds5.Collections.View
{
    public class CollectionRareItemView : CollectionItemView
    {
	    private const string ACTIVE_BUTTON_ANIM = "BtnFindLuck_idle";
	    private const string INACTIVE_BUTTON_ANIM =  "BtnFindLuck_locked";
	    
        [SerializeField] private UILabel _timerLabel;
        [SerializeField] private UIButton _findButton;
        [SerializeField] private GameObject _activeLuckyBox;
        [SerializeField] private GameObject _inactiveLuckyBox;
        [SerializeField] private Animation _animation;
        
        private TimerItem _luckyBoxTimer;
        
        /// <summary>
        /// Fetches the timer again whenever the cached one is null or marked invalid, so a replaced
        /// timer is picked up. It can still return null if the controller has no such timer.
        /// </summary>
        private TimerItem LuckyBoxTimer
        {
            get
            {
                if (_luckyBoxTimer != null && !_luckyBoxTimer.IsInvalid)
                    return _luckyBoxTimer;

                _luckyBoxTimer = PermanentSingleton<TimerItemsController>.Instance.GetTimerItem("keyTimerBox");
                return _luckyBoxTimer;
            }
        }
        
        /// <summary>
        /// A missing timer counts as inactive, which leaves the lucky box active and the button
        /// enabled.
        /// </summary>
        private bool IsTimerActive => LuckyBoxTimer != null && LuckyBoxTimer.CurState == StateItem.waiting;
	    
	    private Melteria.Logger.Logic.LogProvider.CustomLogProvider _logger;
	    
	    protected override void UpdateAdditionalInfo()
	    {
		    UpdateLuckyBoxActivity();
	    }

	    /// <summary>
	    /// The click handler is registered once per component lifetime, while the event listeners
	    /// follow OnEnable and OnDisable.
	    /// </summary>
	    void Awake()
	    {
		    _logger = PermanentSingleton<LoggerController>.Instance.Logger;
		    _findButton.onClick.Add(new EventDelegate(OnFindButtonClick));
	    }

	    private void OnFindButtonClick()
	    {
		    if (IsTimerActive)
		    {
			    MessageBox.Show("IdAdsRewardMapTimer", GameplaySettings.AdsBoxReward.msgTimerShowVideo,
				    MessageBox.MessageBoxIcon.LuckyBox);
			    return;
		    }
		    
		    // Disables the button while the asynchronous ad check runs, so repeated taps cannot
		    // start overlapping checks. OnCompleteCheckAds turns it back on.
		    UpdateLuckyBoxButton(false);
            PermanentSingleton<RewardVideoController>.Instance.CheckStateVideoAds(OnCompleteCheckAds);
	    }
	    
	    private void OnCompleteCheckAds(RewardVideoController.AdState val)
	    {
		    // The button is restored from the timer state before branching, so it comes back
		    // whether or not ads are ready.
		    UpdateLuckyBoxButton(!IsTimerActive);
		    if (val == RewardVideoController.AdState.ready)
		    {
			    MessageBox.Show("IdAdsRewardMap", GameplaySettings.AdsBoxReward.msgAskShowVideo,
				    MessageBox.MessageBoxIcon.LuckyBox, MessageBox.MessageBoxButtons.SwitchOkCancel, OnCompleteMsgDialog);
		    }
		    else
		    {
			    OnFailShowAds(val);
		    }
	    }
	    
	    private void OnCompleteMsgDialog(MessageBox.DialogResult result, object obj)
	    {
		    _logger.LogFormat(this, "OnCompleteMsgDialog: ", result);
		    // Only a Yes or Ok answer starts the video. Any other result does nothing.
		    if(result == MessageBox.DialogResult.Yes || result == MessageBox.DialogResult.Ok)
		    {
			    PermanentSingleton<RewardVideoController>.Instance.StartVideo(OnSuccessShowAds, OnFailShowAds,
				    "Randombox");
		    }
	    }
	    
	    private void OnSuccessShowAds()
	    {
		    // The reward window is reached through the UI controller. If that controller does not
		    // exist, only an error is logged.
		    if (Singleton<UIController>.Exist)
		    {
			    Singleton<WindowController>.Instance.Hide();
			    AdsRewardWindow view = Singleton<UIController>.Instance.Get<AdsRewardWindow>();
			    view.Show(new AdsRewardWindow.ShowParameters(){showOrder = 13});
		    }
		    else
			    _logger.LogError(this, "UIController = null!");
	    }

	    private void OnFailShowAds(RewardVideoController.AdState state)
	    {
		    switch (state)
		    {
			    case RewardVideoController.AdState.noAds:
			    case RewardVideoController.AdState.noInited:
				    MessageBox.Show(GameplaySettings.VideoReward.MsgAdsNoAvaliable, MessageBox.ShowType.onTop, MessageBox.MessageBoxIcon.Info);
				    break;
			    case RewardVideoController.AdState.adsFail:
				    MessageBox.Show(GameplaySettings.VideoReward.MsgFailAds,
					    MessageBox.ShowType.onTop, MessageBox.MessageBoxIcon.Info);
				    break;
			    case RewardVideoController.AdState.noInternet:
				    MessageBox.Show(GameplaySettings.VideoReward.FailInternetConnection,
					    MessageBox.ShowType.onTop, MessageBox.MessageBoxIcon.Info);
				    break;
		    }
		    // States other than the four listed show no message but still refresh the visuals.
		    UpdateAdState(state);
	    }
        
	    private void OnEnable()
	    {
		    GEvents.AddListener<GE_Common.UpdateServerTime>(OnUpdateTime);
		    GEvents.AddListener<GE_RewardVideo.ChangeRewardVideoState>(OnChangeState);
		    GEvents.AddListener<GE_Common.ChangeActiveApplication>(OnChangeActiveApplication);
		    GEvents.AddListener<GE_Challenges.PlayLuckyBox>(OnStartLuckyBox);
		    GEvents.AddListener<GE_Common.NetworkStateChange>(OnChangeNetworkState);
		    // Fills the label at once instead of waiting for the next server time event.
		    UpdateTimer();
	    }
	    
	    /// <summary>
	    /// Removes exactly the listeners added in OnEnable, so a disabled view receives no global
	    /// events.
	    /// </summary>
	    private void OnDisable()
	    {
		    GEvents.RemoveListener<GE_Common.UpdateServerTime>(OnUpdateTime);
		    GEvents.RemoveListener<GE_RewardVideo.ChangeRewardVideoState>(OnChangeState);
		    GEvents.RemoveListener<GE_Common.ChangeActiveApplication>(OnChangeActiveApplication);
		    GEvents.RemoveListener<GE_Challenges.PlayLuckyBox>(OnStartLuckyBox);
		    GEvents.RemoveListener<GE_Common.NetworkStateChange>(OnChangeNetworkState);
	    }

	    private void OnUpdateTime(GE_Common.UpdateServerTime e)
	    {
		    UpdateTimer();
	    }

	    private void UpdateTimer()
	    {
		    // When there is no timer, the label keeps its previous text.
		    if(LuckyBoxTimer != null)
		       _timerLabel.text = TimeHelper.ConvertTimeToString(LuckyBoxTimer.RemaingTime.TotalSeconds, TimeFormat.All, false);
	    }

	    private void OnChangeState(GE_RewardVideo.ChangeRewardVideoState data)
	    {
		    UpdateAdState(data.state);
	    }
	    
	    /// <summary>
	    /// The state value is ignored. Every ad state change only resyncs the visuals with the
	    /// timer.
	    /// </summary>
	    private void UpdateAdState(RewardVideoController.AdState state)
	    {
		    UpdateLuckyBoxActivity();
	    }

	    private void UpdateLuckyBoxActivity()
	    {
		    _activeLuckyBox.SetActive(!IsTimerActive);
		    _inactiveLuckyBox.SetActive(IsTimerActive);
		    // StopAll stops any other clip on this Animation before the locked or idle clip plays.
		    _animation.Play(IsTimerActive ? INACTIVE_BUTTON_ANIM : ACTIVE_BUTTON_ANIM, PlayMode.StopAll);
		    UpdateLuckyBoxButton(!IsTimerActive);
	    }

	    private void UpdateLuckyBoxButton(bool value)
	    {
		    _findButton.isEnabled = value;
	    }
	    
	    private void OnStartLuckyBox(GE_Challenges.PlayLuckyBox e)
	    {
		    UpdateLuckyBoxActivity();
	    }

	    private void OnChangeActiveApplication(GE_Common.ChangeActiveApplication data)
	    {
		    // Only regaining focus triggers a refresh, because the timer state may have changed
		    // while the app was inactive.
		    if (data.isActive)
		    {
			    UpdateLuckyBoxActivity();
		    }
	    }
	    
	    private void OnChangeNetworkState(GE_Common.NetworkStateChange e)
	    {
		    UpdateLuckyBoxActivity();
	    }
    }
}
