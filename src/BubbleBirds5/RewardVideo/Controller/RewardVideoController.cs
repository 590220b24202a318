/*
 * Runs the rewarded-video flow through an IAdClient. StartVideo stores the caller's callbacks,
 * rejects the request when no client is set or a video is already running, and then asks the
 * network manager for the connection state. OnCheckNetworkComplete turns the result into an
 * AdState, passes it to the callback and broadcasts it as ChangeRewardVideoState. When the video
 * is ready, bundle materials are cleared before the ad is shown. After the ad client reports
 * Closed, the materials are recovered, and 0.1 seconds later OnEndShowVideo calls onComplete or
 * reports adsFail, depending on whether RewardVideoCompleted arrived.
 */
using System;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_RewardVideo;
using BubbleBirds5.Logger;
using Controller;
using UnityEngine;
using Melteria.AdClient;
using Melteria.AdClient.Consts;
using Melteria.Logger.Logic.LogProvider;
using CalveVel.Helpers.Network;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.RewardVideo.Controller
{
    public class RewardVideoController : PermanentSingleton<RewardVideoController>
    {
        #region Types and constants

        public enum AdState
        {
            none,
            ready,
            noInternet,
            noAds,
            adsFail,
            videoAlreadyStart,
            noInited
        }
        
        #endregion

        #region Fields

        private Action _onComplete;
        private Action<AdState> _onFail;
        private Action _onStartAds;
        /// <summary>
        /// Set only by the RewardVideoCompleted handler, read and reset in OnEndShowVideo, and
        /// cleared at each StartVideo.
        /// </summary>
        private bool _isVideoShowSuccess;
        private bool _isReadyVideoReward;
        /// <summary>
        /// Blocks overlapping videos. It is set in StartVideo and cleared by a non-ready check, by
        /// the Closed ad event and at the end of OnEndShowVideo.
        /// </summary>
        private static bool _isStartedVideoAds;
        private bool _enableLog;
        private IAdClient _adClientReference;
        private string _sourceForAnalytics = String.Empty;
        public int AdWatchedCount;
        private CustomLogProvider _logger;
        
        #endregion
        
        #region PermanentSingleton implementation

        /// <summary>
        /// Resets the running flag, and fetches the logger that every other method here uses.
        /// </summary>
        public override void Init()
        {
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
            _isStartedVideoAds = false;
            base.Init();
        }

        /// <summary>
        /// Removing each handler before adding it means repeated Init calls with the same client do
        /// not subscribe twice. The state is then broadcast as none.
        /// </summary>
        public void Init(IAdClient adClient)
        {
            _logger.LogFormat(this, "Init");

            _adClientReference = adClient;
            _adClientReference.RewardVideoCompleted -= OnRewardVideoComplete;
            _adClientReference.RewardVideoCompleted += OnRewardVideoComplete;

            _adClientReference.AdEventReceived -= HandleEvent;
            _adClientReference.AdEventReceived += HandleEvent;

            ChangeRewardVideoState e = new ChangeRewardVideoState();
            e.state = AdState.none;
            GEvents.Report(e);
        }

        #endregion

        #region MonoBehaviour

        private void OnEnable()
        {
            _logger.LogFormat(this, "OnEnable");

            GEvents.AddListener<GE_RewardVideo.CheckState>(OnNeedUpdateState);
            GEvents.AddListener<GE_Common.ChangeActiveApplication>(OnChangeActiveApplication);
        }

        /// <summary>
        /// Detaches the ad client handlers and the global listeners. OnEnable restores only the
        /// global listeners, so the ad client handlers return only through another Init(IAdClient).
        /// </summary>
        private void OnDisable()
        {
            _logger.LogFormat(this, "OnDisable");

            if (_adClientReference != null)
            {
                _adClientReference.RewardVideoCompleted -= OnRewardVideoComplete;
                _adClientReference.AdEventReceived -= HandleEvent;
            }

            GEvents.RemoveListener<GE_RewardVideo.CheckState>(OnNeedUpdateState);
            GEvents.RemoveListener<GE_Common.ChangeActiveApplication>(OnChangeActiveApplication);
        }

        #endregion

        #region Public

        /// <summary>
        /// The callbacks and source are stored before the guards, so the noInited and
        /// videoAlreadyStart failures are reported through this call's onFail.
        /// </summary>
        public void StartVideo(Action onComplete, Action<AdState> onFail, string sourceForAnalytics, Action onStartAds = null)
        {
            _logger.LogFormat(this, "StartVideo: {0}", sourceForAnalytics);
            AnalyticsController.Instance.LogBeforeStartVideoAds(sourceForAnalytics);
            _isVideoShowSuccess = false;
            _onComplete = onComplete;
            _onFail = onFail;
            _onStartAds = onStartAds;
            _sourceForAnalytics = sourceForAnalytics;

            if (_adClientReference == null)
            {
                FailVideo(AdState.noInited);
                return;
            }

            if (_isStartedVideoAds)
            {
                FailVideo(AdState.videoAlreadyStart);
                return;
            }

            _isStartedVideoAds = true;
            CheckNetworkState(OnCompleteVideoCheck);
        }

        /// <summary>
        /// Runs the same network and readiness check without touching the running flag; the result
        /// goes to onCheckComplete and to the global state event.
        /// </summary>
        public void CheckStateVideoAds(Action<AdState> onCheckComplete)
        {
            CheckNetworkState(onCheckComplete);
        }

        #endregion

        #region Local

        private void OnCompleteVideoCheck(AdState state)
        {
            _logger.LogFormat(this, "OnCompleteVideoCheck: {0}", state);

            // Any state other than ready clears the running flag, so a later StartVideo can try
            // again.
            if (state != AdState.ready)
            {
                _isStartedVideoAds = false;
                FailVideo(state);
            }
            else
            {
                ShowVideo();
            }
        }

        /// <summary>
        /// Passes a null callback, so the check only broadcasts ChangeRewardVideoState.
        /// </summary>
        private void OnNeedUpdateState(CheckState data)
        {
            CheckNetworkState(null);
        }

        private void CheckNetworkState(Action<AdState> onCheckComplete)
        {
            _logger.LogFormat(this, "Start CheckNetworkState");

            var networkManager = XSFNetworkManager.Instance;
            // The optional callback is passed along with the handler; OnCheckNetworkComplete casts
            // its checkObj back to Action<AdState>.
            networkManager.CheckNetworkState(OnCheckNetworkComplete, onCheckComplete);
        }

        private void OnCheckNetworkComplete(bool isNetworkAwailable, object checkObj)
        {
            _logger.LogFormat(this, "Complete CheckNetworkState: {0}", isNetworkAwailable);

            var onCheckComplete = checkObj as Action<AdState>;
            AdState state;
            // A network that is up but has no loaded reward ad gives noAds; no network gives
            // noInternet whatever the ad client reports.
            if (isNetworkAwailable)
            {
                if (IsRewardAdReady())
                {
                    state = AdState.ready;
                    _logger.LogFormat(this, "RewardVideo State: ready");
                }
                else
                {
                    state = AdState.noAds;
                    _logger.LogFormat(this, "RewardVideo State: noAds");
                }
            }
            else
            {
                state = AdState.noInternet;
                _logger.LogFormat(this, "RewardVideo State: noInternet");
            }

            // The Target check skips callbacks whose owning Unity object has been destroyed,
            // because UnityEngine.Object's Equals treats destroyed objects as null.
            if (onCheckComplete != null && !onCheckComplete.Target.Equals(null))
            {
                onCheckComplete(state);
            }

            ChangeRewardVideoState e = new ChangeRewardVideoState();
            e.state = state;
            GEvents.Report(e);
        }

        /// <summary>
        /// Readiness comes from the ad client for AdType.RewardVideo; with no client set the ad is
        /// never ready.
        /// </summary>
        private bool IsRewardAdReady()
        {
            _logger.LogFormat(this, "_adClientReference != null - {0}", _adClientReference != null);
            if (_adClientReference != null)
            {
                _logger.LogFormat(this, "_adClient.IsFullScreenAdReady = {0}",
                    _adClientReference.IsFullScreenAdReady(AdType.RewardVideo));
                return _adClientReference.IsFullScreenAdReady(AdType.RewardVideo);
            }

            return false;
        }

        /// <summary>
        /// The ad is not shown here; it is shown in OnEndClearMaterial, after the
        /// ClearBundleMaterial event calls its onComplete.
        /// </summary>
        private void ShowVideo()
        {
            if (_onStartAds != null)
            {
                _onStartAds();
            }

            _logger.LogFormat(this, "ClearBundleMaterial");

            RewardVideoStateChange rs = new RewardVideoStateChange();
            rs.IsShowed = true;
            GEvents.Report(rs);

            GE_Common.ClearBundleMaterial clearMaterial = new GE_Common.ClearBundleMaterial();
            clearMaterial.onComplete = OnEndClearMaterial;
            GEvents.Report(clearMaterial);
        }

        private void OnEndClearMaterial()
        {
            if (_adClientReference != null)
            {
                // An empty or null source is recorded in analytics as "NoSource".
                if (string.IsNullOrEmpty(_sourceForAnalytics))
                    _sourceForAnalytics = "NoSource";
                
                _logger.LogFormat(this, "ShowFullScreenAd: RewardVideo");
                AnalyticsController.Instance.SetRewardVideoSource(_sourceForAnalytics);
                _adClientReference.ShowFullScreenAd(AdType.RewardVideo);
            }
            else
            {
                _logger.LogFormat(this, "Fail ShowFullScreenAd: no inited");
            }
        }

        /// <summary>
        /// Reports the failure without touching the running flag; callers that need the flag reset
        /// clear it themselves.
        /// </summary>
        private void FailVideo(AdState state)
        {
            _logger.LogFormat(this, "FailVideo: {0}", state);
            if (_onFail != null && !_onFail.Target.Equals(null))
            {
                _onFail.Invoke(state);
            }
        }

        private void OnEndShowVideo()
        {
            _logger.LogFormat(this, "OnEndShowVideo {0}", _isVideoShowSuccess);
            if (_isVideoShowSuccess)
            {
                if (_onComplete != null && !_onComplete.Target.Equals(null))
                {
                    _onComplete();
                }
            }
            else
            {
                // A video that closed without a RewardVideoCompleted event goes through
                // OnCompleteVideoCheck, which clears the running flag and reports adsFail to
                // onFail.
                OnCompleteVideoCheck(AdState.adsFail);
            }

            _isStartedVideoAds = false;
            _isVideoShowSuccess = false;
            
            RewardVideoStateChange rs = new RewardVideoStateChange();
            rs.IsShowed = false;
            GEvents.Report(rs);
            
        }

        private void OnRewardVideoComplete(object sender, AdModuleArgs e)
        {
            _isVideoShowSuccess = true;
        }

        private void VideoClosed()
        {
            // Drops any pending OnEndShowVideo so that repeated Closed events do not leave more
            // than one end call scheduled.
            CancelInvoke("OnEndShowVideo");

            GE_Common.RecoveryBundleMaterial recoveryMaterial = new GE_Common.RecoveryBundleMaterial();
            recoveryMaterial.onComplete = OnMaterialRecovered;
            GEvents.Report(recoveryMaterial);
        }

        private void OnMaterialRecovered()
        {
            // Invoke and CancelInvoke find the method by its name string, so both strings must
            // match the method's name.
            Invoke("OnEndShowVideo", 0.1f);
        }

        private void OnChangeActiveApplication(GE_Common.ChangeActiveApplication data)
        {
            // Each return to the foreground checks the state again and broadcasts it.
            if (data.isActive)
                CheckStateVideoAds(null);
        }

        #endregion

        #region Ad Events

        private void HandleEvent(object sender, AdEventArgs eArgs)
        {
            _logger.LogFormat(this, "HandleEvent: {0} - {1}", eArgs.AdType, eArgs.AdEventType);

            // Only RewardVideo events are handled; other ad types are only logged.
            switch (eArgs.AdType)
            {
                case AdType.RewardVideo:

                    switch (eArgs.AdEventType)
                    {
                        case AdEventType.Cached:
                            _logger.LogFormat(this, "RewardVideo Cached");
                            OnRewardVideoReady();
                            break;

                        case AdEventType.Showed:
                            _logger.LogFormat(this, "RewardVideo Showed");
                            AnalyticsController.Instance.LogRewardedAdPresented("Rewarded", eArgs.NetId);
                            break;

                        case AdEventType.Closed:
                            _logger.LogFormat(this, "RewardVideo Closed");
                            // Closing clears the running flag and broadcasts noAds at once, before
                            // material recovery and the delayed end call.
                            _isStartedVideoAds = false;

                            ChangeRewardVideoState e = new ChangeRewardVideoState();
                            e.state = AdState.noAds;
                            GEvents.Report(e);

                            VideoClosed();
                            break;

                        // A failure only broadcasts noAds; it does not clear the running flag or
                        // call onFail.
                        case AdEventType.Failed:
                            _logger.LogFormat(this, "RewardVideo Failed");
                            ChangeRewardVideoState cs = new ChangeRewardVideoState();
                            cs.state = AdState.noAds;
                            GEvents.Report(cs);

                            break;
                        
                        default:
                            _logger.LogFormat(this, "HandleEvent {0}", eArgs.AdEventType);
                            break;
                    }

                    break;
            }
        }

        #endregion
        
        #region Ad Ready

        /// <summary>
        /// A cached reward video is broadcast as ready without a network check.
        /// </summary>
        private void OnRewardVideoReady()
        {
            _isReadyVideoReward = true;
            ChangeRewardVideoState e = new ChangeRewardVideoState();
            e.state = AdState.ready;
            GEvents.Report(e);
        }

        #endregion
        
    }
}
