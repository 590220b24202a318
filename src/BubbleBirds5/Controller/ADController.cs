using System;
using System.Collections;
using BubbleBirds5.Game;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Logger;
using BubbleBirds5.RewardVideo.Controller;
using BubbleBirds5.Settings;
using CalveVel.Helpers.Singleton;
using Controller;
using Melteria.AdClient;
using Melteria.AdClient.Async;
using Melteria.AdClient.Consts;
using Melteria.AdClient.Platforms;
using Melteria.Logger.Logic.LogProvider;
using UnityEngine;

namespace BubbleBirds5.Controller
{
    /// <summary>
    /// Owns the ad client and starts the banner and reward video controllers on it. Banners and
    /// interstitials show only while the ad checker allows them, so a NoAds purchase or a paying
    /// user gets none.
    /// </summary>
    public class ADController : PermanentSingleton<ADController>, IDelayedActionScheduler
    {
        #region Fields

        private IAdClient _adClient;
        private AdEnableChecker _adEnableChecker;
        private IBannerVisibilityManager _bannerVisibilityManager;
        private bool _isInterAdsExpected;

        #endregion

        #region Events

        public event Action AdInitCompleted;

        /// <summary>
        /// A banner has loaded, so the space kept for it may change.
        /// </summary>
        public event Action AdBannerInitied;

        public event Action AdDisabled;

        /// <summary>
        /// Reports the banner's visibility; a hide asked for without an event is not reported.
        /// </summary>
        public event Action<bool> BannerShowChanged;

        #endregion

        #region Properties

        public bool BannerShowed
        {
            get { return _bannerVisibilityManager != null && _bannerVisibilityManager.IsBannerShowed; }
        }

        /// <summary>
        /// The banner's size in NGUI units.
        /// </summary>
        public Vector2 BannerSize
        {
            get { return new Vector2(_adClient.BannerWidth, _adClient.BannerHeight) * GameUtils.KoefNguiPixelToRealPixel; }
        }

        /// <summary>
        /// The NoAds offer is shown from its start level on, until NoAds is bought.
        /// </summary>
        public bool NeedShowViewNoAds
        {
            get { return _adEnableChecker.CheckAdEnabled(GameplaySettings.NoAdsSettings.NO_ADS_SHOW_START_LEVEL); }
        }

        private CustomLogProvider _logger
        {
            get { return PermanentSingleton<LoggerController>.Instance.Logger ?? new CustomLogProvider(true); }
        }

        #endregion

        #region PermanentSingleton implementation

        public override void Init()
        {
            base.Init();

            _adEnableChecker = new AdEnableChecker();
            _adEnableChecker.Init();

            var platformAdClient = new StandInPlatformAdClient();
            _adClient = new AdClientWrapper(platformAdClient, platformAdClient, this, BundleConsts.BUNDLE_VERSION);
            _adClient.AddSupportedInterstitialType(AdType.Interstitial);
            _adClient.AddSupportedInterstitialType(AdType.RewardVideo);
            _adClient.AdInitCompleted += OnAdInitCompleted;
            _adClient.AdEventReceived += OnAdEventReceived;

            _bannerVisibilityManager = new BannerVisibilityManager();
            _bannerVisibilityManager.Init(_adClient, _adEnableChecker);
            GEvents.AddListener<GEventsAds.BannerVisibilityChange>(OnBannerVisibilityChange);

            // Both listen to the client before it starts, so they see the first loaded ads.
            PermanentSingleton<RewardVideoController>.Instance.Init(_adClient);

            _logger.LogFormat(this, "Init ad client");
            _adClient.Init(InitOrientation.PortraitUp);
        }

        public override void Dispose()
        {
            if (_bannerVisibilityManager != null)
            {
                _bannerVisibilityManager.Dispose();
                GEvents.RemoveListener<GEventsAds.BannerVisibilityChange>(OnBannerVisibilityChange);
            }

            if (_adClient != null)
            {
                _adClient.AdInitCompleted -= OnAdInitCompleted;
                _adClient.AdEventReceived -= OnAdEventReceived;
                _adClient.DeInit();
            }

            base.Dispose();
        }

        #endregion

        #region Public

        /// <summary>
        /// ShowBanner(false) hides the banner and reports it.
        /// </summary>
        public void ShowBanner(bool isShow = true)
        {
            if (isShow)
                _bannerVisibilityManager.ShowBanner();
            else
                _bannerVisibilityManager.HideBanner(true);
        }

        public void HideBanner(bool needEvent = true)
        {
            _bannerVisibilityManager.HideBanner(needEvent);
        }

        /// <summary>
        /// Reports the banner's current visibility again, so listeners lay themselves out anew.
        /// </summary>
        public void TriggerShowCallback()
        {
            if (BannerShowChanged != null)
                BannerShowChanged(BannerShowed);
        }

        /// <summary>
        /// Shows an interstitial when ads are allowed and one is loaded.
        /// </summary>
        public void ShowFullScreenADs()
        {
            if (!_adEnableChecker.CheckAdEnabled() || !_adClient.IsFullScreenAdReady(AdType.Interstitial))
            {
                _logger.LogFormat(this, "ShowFullScreenADs skipped");
                return;
            }

            // Raised before the show, since the client may report Closed from inside it.
            _isInterAdsExpected = true;
            _adClient.ShowFullScreenAd(AdType.Interstitial);
        }

        /// <summary>
        /// True from an interstitial's start until it closes or fails.
        /// </summary>
        public bool IsInterAdsExpected()
        {
            return _isInterAdsExpected;
        }

        /// <summary>
        /// Called once NoAds is bought: the banner goes and the client stops loading it.
        /// </summary>
        public void DisableAds()
        {
            _logger.LogFormat(this, "DisableAds");
            _bannerVisibilityManager.HideBanner(true);
            _adClient.RemoveAds();

            if (AdDisabled != null)
                AdDisabled();
        }

        public void Schedule(Action action, float delayMilliseconds)
        {
            StartCoroutine(ScheduleCoroutine(action, delayMilliseconds / 1000f));
        }

        #endregion

        #region Local

        private IEnumerator ScheduleCoroutine(Action action, float delaySeconds)
        {
            yield return new WaitForSeconds(delaySeconds);
            action();
        }

        private void OnAdInitCompleted(object sender, EventArgs e)
        {
            if (AdInitCompleted != null)
                AdInitCompleted();
        }

        private void OnBannerVisibilityChange(GEventsAds.BannerVisibilityChange data)
        {
            if (BannerShowChanged != null)
                BannerShowChanged(data.IsShowed);
        }

        private void OnAdEventReceived(object sender, AdEventArgs e)
        {
            _logger.LogFormat(this, "HandleEvent: {0} - {1}", e.AdType, e.AdEventType);

            switch (e.AdType)
            {
                case AdType.Banner:
                    if (e.AdEventType == AdEventType.Cached && AdBannerInitied != null)
                        AdBannerInitied();
                    else if (e.AdEventType == AdEventType.Showed)
                        AnalyticsController.Instance.LogBannerPresented("Banner", e.NetId);
                    else if (e.AdEventType == AdEventType.Clicked)
                        AnalyticsController.Instance.LogBannerClicked("Banner");
                    break;

                case AdType.Interstitial:
                    switch (e.AdEventType)
                    {
                        case AdEventType.Showed:
                            AnalyticsController.Instance.LogBannerPresented("Interstitial", e.NetId);
                            ReportInterstitialVisibility(true);
                            break;

                        case AdEventType.Clicked:
                            AnalyticsController.Instance.LogBannerClicked("Interstitial");
                            break;

                        case AdEventType.Closed:
                            _isInterAdsExpected = false;
                            ReportInterstitialVisibility(false);
                            break;

                        case AdEventType.Failed:
                            _isInterAdsExpected = false;
                            break;
                    }

                    break;
            }
        }

        private void ReportInterstitialVisibility(bool isShowed)
        {
            GE_InterstitialAds.InterstitialVisibilityChange e = new GE_InterstitialAds.InterstitialVisibilityChange();
            e.IsShowed = isShowed;
            GEvents.Report(e);
        }

        #endregion
    }
}
