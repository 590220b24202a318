/*
 * Declares the per-platform ad backend. Init takes an app version, an orientation and a logging
 * flag. The backend handles pause and disposal, requests a device id and GDPR consent, and loads,
 * shows and checks full screen ads. It also has the same banner layout members as IAdClient,
 * network configs and Soomla setup.
 */
using System.Collections.Generic;
using Melteria.AdClient.Consts;

namespace Melteria.AdClient.Platforms {
  public interface IPlatformAdClient {
    void Init(string appVersion, InitOrientation orientation, bool isLogEnabled);
    void Dispose();
    void OnPause(bool isPaused);
    /// <summary>
    /// Returns nothing; unlike IAdClient.GetDeviceId, it takes no callback.
    /// </summary>
    void GetDeviceID();
    void GetUserGDPRConsent();
    /// <summary>
    /// Loading is a separate call from ShowFullScreenAd and CheckFullScreenAd.
    /// </summary>
    void LoadFullScreenAd(AdType adType);
    void ShowFullScreenAd(AdType adType);
    bool CheckFullScreenAd(AdType adType);

    bool IsBannerVisible { get; set; }

    float BannerScale { get; set; }

    int BannerWidth { get; set; }

    int OriginalBannerWidth { get; }

    int BannerHeight { get; set; }

	int OriginalBannerHeight { get; }

	int BannerPositionX { get; set; }

    int BannerPositionY { get; set; }

    HorizontalAlignment BannerAlignHorizontal { get; set; }

    VerticalAlignment BannerAlignVertical { get; set; }

    void ResetBannerSettings();

    /// <summary>
    /// Named FullscreenTimeout here, whereas IAdClient calls it DefaultFullscreenTimeout.
    /// </summary>
    int FullscreenTimeout { get; set; }

    void RemoveAds();

    void RotateBanner(Rotation side);

    /// <summary>
    /// Write-only, unlike IAdClient.IsLogEnabled, which can also be read.
    /// </summary>
    bool LogEnabled { set; }

    void SetBannerNetworksConfig(IDictionary<int, bool> bannerNetworksConfig);

    void SetInterNetworksConfig(IDictionary<int, bool> interNetworksConfig);

    void InitSoomla(string appKey, string userId);
  }
}
