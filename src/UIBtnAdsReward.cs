/*
 * Runs a map button that leads to a lucky-box window through a rewarded video. Its look comes from
 * three inputs: the "keyTimerBox" cooldown timer, the last ad state from RewardVideoController,
 * and network availability plus whether AdsRewardWindow is showing; UpdateState merges them with
 * the timer first. Global events added in OnEnable and removed in OnDisable re-run that check, and
 * RefreshStateAds also asks the video controller to report its state again. A click shows a
 * cooldown notice, or checks ads, asks for confirmation, plays the video and opens the window on
 * success.
 */
using System;
using Assets.Scripts.View.Window;
using BubbleBirds5.Controller;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Logger;
using BubbleBirds5.RewardAds.View;
using BubbleBirds5.RewardVideo.Controller;
using BubbleBirds5.Settings;
using BubbleBirds5.TimerItems.Logic;
using BubbleBirds5.View.Helpers;
using UnityEngine;
using CalveVel.Helpers.Network;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.Time;
using Melteria.Logger.Logic;

// ReSharper disable once CheckNamespace
public class UIBtnAdsReward : MonoBehaviour
{
    /// <summary>
    /// Visual states picked by UpdateState; none only exists before the first evaluation.
    /// </summary>
    public enum AdsBoxState
    {
        none = 0,
        timerActive = 1,    // зарядка
        adsNoActive = 2,        // Ads не готов 
        adsActive = 3,        // Готовность Ads 
    }
    
    /// <summary>
    /// Invoked on every click, before the IsBlocked check, so listeners are notified even when the
    /// button does nothing.
    /// </summary>
    public event Action onClickBtn;

    [SerializeField]
    private Animator anim;

    [SerializeField]
    private UILabel _lbTimer;
    [SerializeField]
    private GameObject _objActiveAds;
    [SerializeField]
    private GameObject _objNoActiveAds;

    /// <summary>
    /// Blocking only stops OnClick's message and video flow; state and visuals keep updating.
    /// </summary>
    private bool _IsBlocked = false;
    public bool IsBlocked
    {
        get=>_IsBlocked;
        set=>_IsBlocked = value;
    }

    /// <summary>
    /// An open lucky-box window counts against the active state, so the button never shows ready
    /// while the window is up.
    /// </summary>
    private bool IsShowLuckyBox
    {
        get
        {
            AdsRewardWindow luckyBox = UIController.Instance.Get<AdsRewardWindow>();
            return luckyBox != null && luckyBox.IsShow;
        }
    }

    private Coroutine crtJump;

    /// <summary>
    /// Last reported ad state; starts at noInited, which yields adsNoActive until a report arrives.
    /// </summary>
    private RewardVideoController.AdState _curStateAds = RewardVideoController.AdState.noInited;
    
    private AdsBoxState _curStateBtn = AdsBoxState.none;

    private TimerItem _LuckyBoxTimer;

    /// <summary>
    /// Cached timer, fetched again when missing or IsInvalid; the result can still be null, so
    /// callers check it.
    /// </summary>
    private TimerItem LuckyBoxTimer
    {
        get
        {
            if (_LuckyBoxTimer != null
                && !_LuckyBoxTimer.IsInvalid)
                return _LuckyBoxTimer;

            _LuckyBoxTimer = TimerItemsController.Instance.GetTimerItem("keyTimerBox");
            return _LuckyBoxTimer;
        }
    }
    
    /// <summary>
    /// Set only by the timer state in UpdateUIBtn, so server-time ticks refresh the label only
    /// during cooldown.
    /// </summary>
    private Action onUpdateTimer;

    private Melteria.Logger.Logic.LogProvider.CustomLogProvider _logger;

    void Awake()
    {
        _logger = LoggerController.Instance.Logger;
        // Shows the no-ads look before any state has been computed.
        OnNoActiveAdsState();
    }

    private void OnEnable()
    {
        GEvents.AddListener<GE_RewardVideo.ChangeRewardVideoState>(OnChangeState);

        GEvents.AddListener<GE_TimerItem.ActiveItem>(OnChangeActiveTimer);
        GEvents.AddListener<GE_Common.UpdateServerTime>(OnUpdateTime);
        GEvents.AddListener<GE_Common.ChangeActiveApplication>(OnChangeActiveApplication);

        GEvents.AddListener<GE_Challenges.PlayLuckyBox>(OnStartLuckyBox);

        GEvents.AddListener<GE_Common.NetworkStateChange>(OnChangeNetworkState);
        // Events sent while the button was disabled were missed, so the state is recomputed and a
        // fresh ad report requested.
        RefreshStateAds();
    }

    private void OnDisable()
    {
        GEvents.RemoveListener<GE_RewardVideo.ChangeRewardVideoState>(OnChangeState);
        
        GEvents.RemoveListener<GE_TimerItem.ActiveItem>(OnChangeActiveTimer);
        GEvents.RemoveListener<GE_Common.UpdateServerTime>(OnUpdateTime);
        GEvents.RemoveListener<GE_Common.ChangeActiveApplication>(OnChangeActiveApplication);

        GEvents.RemoveListener<GE_Challenges.PlayLuckyBox>(OnStartLuckyBox);

        GEvents.RemoveListener<GE_Common.NetworkStateChange>(OnChangeNetworkState);
    }

    public void OnClick()
    {                
        onClickBtn?.Invoke();
        
        if (IsBlocked)
            return;

        // Uses the cached button state; a cooldown that ended without an event still shows the
        // timer message.
        if (CurStateBtn == AdsBoxState.timerActive)
        {
            MessageBox.Show("IdAdsRewardMapTimer", 
                GameplaySettings.AdsBoxReward.msgTimerShowVideo,
                MessageBox.MessageBoxIcon.LuckyBox, MessageBox.MessageBoxButtons.Ok);
        }
        else
        {
            // Ads are queried again at click time rather than trusting _curStateAds, and the
            // answer decides between the prompt and the failure message.
            RewardVideoController.Instance.CheckStateVideoAds((val) =>
            {
                OnCompleteCheckAds(val);
            });
        }
    }

    private void OnCompleteCheckAds(RewardVideoController.AdState val)
    {
        if (val == RewardVideoController.AdState.ready)
        {
            MessageBox.Show("IdAdsRewardMap", 
                            GameplaySettings.AdsBoxReward.msgAskShowVideo,
                            MessageBox.MessageBoxIcon.LuckyBox, MessageBox.MessageBoxButtons.SwitchOkCancel,
                            OnCompleteMsgDialog);
        }
        else
        {
            OnFailShowAds(val);
        }
    }

    private void OnCompleteMsgDialog(MessageBox.DialogResult result, object obj)
    {
        _logger.LogFormat(this, "OnCompleteMsgDialog: ", result);
        // Yes or Ok starts the video; any other result closes the dialog without playing it.
        if (result == MessageBox.DialogResult.Yes || result == MessageBox.DialogResult.Ok)
        {
            // Запускаем видосик
            RewardVideoController.Instance.StartVideo(OnSuccessShowAds,
                OnFailShowAds,"Randombox");
        }
    }

    private void OnSuccessShowAds()
    {
        if (UIController.Exist)
        {
            AdsRewardWindow luckyBox = UIController.Instance.Get<AdsRewardWindow>();
            // The window opens with showOrder 11.
            luckyBox.Show(new DefaultWindowParam()
            {
                showOrder = 11,
            });
        }
        else
            Debug.LogError("UIController = null!");
    }

    private void OnFailShowAds(RewardVideoController.AdState val)
    {
        // Ad states not listed get no message but are still stored below.
        switch (val)
        {
            case RewardVideoController.AdState.noAds:
            case RewardVideoController.AdState.noInited:
                MessageBox.Show(GameplaySettings.VideoReward.MsgAdsNoAvaliable, 
                    MessageBox.ShowType.onTop,
                    MessageBox.MessageBoxIcon.Info, MessageBox.MessageBoxButtons.Ok);
                break;

            case RewardVideoController.AdState.adsFail:
                MessageBox.Show(GameplaySettings.VideoReward.MsgFailAds,
                    MessageBox.ShowType.onTop,
                    MessageBox.MessageBoxIcon.Info, MessageBox.MessageBoxButtons.Ok);
                break;

            case RewardVideoController.AdState.noInternet:
                MessageBox.Show(GameplaySettings.VideoReward.FailInternetConnection,
                    MessageBox.ShowType.onTop,
                    MessageBox.MessageBoxIcon.Info, MessageBox.MessageBoxButtons.Ok);
                break;

            default:
                break;
        }

        // The failure state is stored so the button reflects it at once; noInternet, for example,
        // leads to adsNoActive.
        OnEndCheckConnect(val);
    }

    #region State of AdsBtn

    private AdsBoxState CurStateBtn
    {
        get => _curStateBtn;

        set
        {
            // The setter always redraws; UpdateState only assigns when the state really changes.
            _curStateBtn = value;
            UpdateUIBtn();
        }
    }


    private void UpdateState()
    {
        AdsBoxState newState = AdsBoxState.none;

        // A waiting timer wins even if an ad is ready; an active state also needs network and no
        // open window; anything else is adsNoActive.
        if (LuckyBoxTimer != null
            && LuckyBoxTimer.CurState == StateItem.waiting)
        {
            newState = AdsBoxState.timerActive;
        }
        else if (_curStateAds == RewardVideoController.AdState.ready
            && PermanentSingleton<XSFNetworkManager>.Instance.IsNetworkAvailable
            && !IsShowLuckyBox)
        {
            newState = AdsBoxState.adsActive;
        }
        else
        {
            newState = AdsBoxState.adsNoActive;
        }

        if (newState != _curStateBtn)
            CurStateBtn = newState;
    }

    private void UpdateUIBtn()
    {
        // Both objects are hidden and the timer callback cleared, so only the new state's object
        // and refresher remain.
        NGUITools.SetActive(_objActiveAds, false);
        NGUITools.SetActive(_objNoActiveAds, false);

        onUpdateTimer = null;
        switch (CurStateBtn)
        {
            case AdsBoxState.timerActive:
                OnActiveTimerState();
                break;

            case AdsBoxState.adsActive:
                OnActiveAdsState();
                break;

            case AdsBoxState.adsNoActive:
                OnNoActiveAdsState();
                break;
        }
    }

    #endregion

    #region Обновление состояния

    /// <summary>
    /// Every ad-state report goes through the same store-and-recompute path as a failed video.
    /// </summary>
    private void OnChangeState(GE_RewardVideo.ChangeRewardVideoState data)
    {
        OnEndCheckConnect(data.state);
    }

    private void OnEndCheckConnect(RewardVideoController.AdState val)
    {
        _curStateAds = val;
        UpdateState();
    }


    #endregion

    #region Обновление таймера
    
    private void OnChangeActiveTimer(GE_TimerItem.ActiveItem e)
    {
        RefreshStateAds();
    }
    
    private void OnUpdateTime(GE_Common.UpdateServerTime e)
    {
        // Null unless in timer state, so ticks do nothing otherwise.
        onUpdateTimer?.Invoke();
    }
    
    #endregion


    #region STATE UI 

    private void OnActiveAdsState()
    {
        NGUITools.SetActive(_objActiveAds, true);
        if(anim != null)
            anim.SetBool("IsPlay", true);
    }

    private void OnNoActiveAdsState()
    {
        NGUITools.SetActive(_objActiveAds, true);
        if(anim != null)
            anim.SetBool("IsPlay", false);
    }

    private void OnActiveTimerState()
    {
        if(anim != null)
            anim.SetBool("IsPlay", false);

        NGUITools.SetActive(_objNoActiveAds, true);

        // The label is first filled on the next server-time tick, not here.
        onUpdateTimer = RefreshTimer;
    }

    #endregion


    private void OnChangeActiveApplication(GE_Common.ChangeActiveApplication data)
    {
        // Only a return to the foreground triggers a refresh; going to the background does
        // nothing.
        if (data.isActive)
        {
            RefreshStateAds();
        }
    }

    private void OnStartLuckyBox(GE_Challenges.PlayLuckyBox e)
    {
        // Opening the lucky box only recomputes from cached data, without asking for a new ad
        // report.
        UpdateState();
    }

    private void OnChangeNetworkState(GE_Common.NetworkStateChange e)
    {
        RefreshStateAds();
    }
    
    #region Refreshers

    private void RefreshTimer()
    {
        // Remaining seconds are formatted by GetHourTimer; a null timer leaves the previous text
        // in place.
        if (LuckyBoxTimer != null)
            _lbTimer.text = TimeManager.GetHourTimer(LuckyBoxTimer.RemaingTime.TotalSeconds);
    }

    private void RefreshStateAds()
    {
        UpdateState();
        // The state is updated first from cached data; the controller's reply arrives later
        // through ChangeRewardVideoState and OnChangeState.
        GEvents.Report(new GE_RewardVideo.CheckState());
    }

    #endregion

} 
