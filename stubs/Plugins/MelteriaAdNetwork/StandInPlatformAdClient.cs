// Stand-in for the native ad network under Melteria's ad client (the Android/iOS bridge behind IPlatformAdClient and its callback listener): every ad loads at once, and a shown ad reports shown, a completed reward video, and closed; the banner's show and hide are printed. Native events reach the listener as "<AdEventType>,<AdType>,<network id>", e.g. "Cached,RewardVideo,1".
using System;
using System.Collections.Generic;
using Melteria.AdClient.Callbacks;
using Melteria.AdClient.Consts;
using UnityEngine;

namespace Melteria.AdClient.Platforms
{
    public class StandInPlatformAdClient : IPlatformAdClient, IAdClientCallbackListener
    {
        private const string NetworkId = "1";
        private const int DefaultBannerWidth = 320;
        private const int DefaultBannerHeight = 50;

        private readonly string _deviceId = Guid.NewGuid().ToString("N");
        private readonly HashSet<AdType> _loadedAds = new HashSet<AdType>();
        private bool _adsRemoved;

        public StandInPlatformAdClient()
        {
            ResetBannerSettings();
        }

        public event Action AdCreateComplete;
        public event Action AdInitComplete;
        public event Action<string> AdEventAction;
        public event Action<int> TimeoutPassed;
        public event Action<string> RewardVideoComplete;
        public event Action<string> DeviceIdReceived;
        public event Action<bool> GDPRConsentReceived;
        public event Action<bool> Paused;

        public string GameObjectName
        {
            get { return "StandInAdNetworkCallbacks"; }
        }

        private bool _isBannerVisible;

        public bool IsBannerVisible
        {
            get { return _isBannerVisible; }
            set
            {
                Debug.LogFormat("[Ad network stand-in] IsBannerVisible = {0}", value);
                _isBannerVisible = value;
            }
        }

        public float BannerScale { get; set; }

        public int BannerWidth { get; set; }

        public int OriginalBannerWidth
        {
            get { return DefaultBannerWidth; }
        }

        public int BannerHeight { get; set; }

        public int OriginalBannerHeight
        {
            get { return DefaultBannerHeight; }
        }

        public int BannerPositionX { get; set; }

        public int BannerPositionY { get; set; }

        public HorizontalAlignment BannerAlignHorizontal { get; set; }

        public VerticalAlignment BannerAlignVertical { get; set; }

        public int FullscreenTimeout { get; set; }

        public bool LogEnabled { private get; set; }

        public void Init(string appVersion, InitOrientation orientation, bool isLogEnabled)
        {
            LogEnabled = isLogEnabled;
            Debug.LogFormat("[Ad network stand-in] Init({0}, {1})", appVersion, orientation);
            FullscreenTimeout = Consts.Consts.DEFAULT_TIMEOUT;
            if (AdCreateComplete != null)
                AdCreateComplete();
            if (AdInitComplete != null)
                AdInitComplete();
            if (!_adsRemoved)
                Report(AdEventType.Cached, AdType.Banner);
        }

        public void Dispose()
        {
            Debug.Log("[Ad network stand-in] Dispose");
            _loadedAds.Clear();
        }

        public void OnPause(bool isPaused)
        {
            if (Paused != null)
                Paused(isPaused);
        }

        public void GetDeviceID()
        {
            if (DeviceIdReceived != null)
                DeviceIdReceived(_deviceId);
        }

        /// <summary>
        /// Nobody was asked, so no consent was given.
        /// </summary>
        public void GetUserGDPRConsent()
        {
            if (GDPRConsentReceived != null)
                GDPRConsentReceived(false);
        }

        public void LoadFullScreenAd(AdType adType)
        {
            Debug.LogFormat("[Ad network stand-in] LoadFullScreenAd({0})", adType);
            _loadedAds.Add(adType);
            Report(AdEventType.Cached, adType);
        }

        public bool CheckFullScreenAd(AdType adType)
        {
            return _loadedAds.Contains(adType);
        }

        /// <summary>
        /// A loaded ad is shown and closed at once; a reward video is watched to the end between
        /// the two. An ad that was not loaded fails.
        /// </summary>
        public void ShowFullScreenAd(AdType adType)
        {
            Debug.LogFormat("[Ad network stand-in] ShowFullScreenAd({0})", adType);
            if (!_loadedAds.Remove(adType))
            {
                Report(AdEventType.Failed, adType);
                return;
            }

            Report(AdEventType.Showed, adType);
            if (adType == AdType.RewardVideo && RewardVideoComplete != null)
                RewardVideoComplete(NetworkId);
            Report(AdEventType.Closed, adType);
        }

        public void ResetBannerSettings()
        {
            BannerScale = 1f;
            BannerWidth = DefaultBannerWidth;
            BannerHeight = DefaultBannerHeight;
            BannerPositionX = 0;
            BannerPositionY = 0;
            BannerAlignHorizontal = HorizontalAlignment.Center;
            BannerAlignVertical = VerticalAlignment.Bottom;
        }

        public void RemoveAds()
        {
            Debug.Log("[Ad network stand-in] RemoveAds");
            _adsRemoved = true;
            IsBannerVisible = false;
        }

        public void RotateBanner(Rotation side)
        {
            Debug.LogFormat("[Ad network stand-in] RotateBanner({0})", side);
        }

        public void SetBannerNetworksConfig(IDictionary<int, bool> bannerNetworksConfig)
        {
            Debug.LogFormat("[Ad network stand-in] SetBannerNetworksConfig({0} networks)", bannerNetworksConfig == null ? 0 : bannerNetworksConfig.Count);
        }

        public void SetInterNetworksConfig(IDictionary<int, bool> interNetworksConfig)
        {
            Debug.LogFormat("[Ad network stand-in] SetInterNetworksConfig({0} networks)", interNetworksConfig == null ? 0 : interNetworksConfig.Count);
        }

        public void InitSoomla(string appKey, string userId)
        {
            Debug.Log("[Ad network stand-in] InitSoomla");
        }

        private void Report(AdEventType eventType, AdType adType)
        {
            if (AdEventAction != null)
                AdEventAction(string.Format("{0},{1},{2}", eventType, adType, NetworkId));
        }
    }
}
