/*
 * Declares the public ad client. Init takes a start orientation. Callers then show full screen
 * ads, check whether they are ready and read their load status. The banner's visibility, scale,
 * size, position, alignment and rotation can be controlled. Creation, init, ad events, reward
 * video completion and logs arrive as EventHandler events. The device id and data collection
 * consent come back through callbacks instead of return values. DeInit ends use of the client.
 */
using System;
using Melteria.AdClient.Consts;
using System.Collections.Generic;

namespace Melteria.AdClient {

	public interface IAdClient {

		event EventHandler AdCreateCompleted;
		event EventHandler AdInitCompleted;
		event EventHandler<AdEventArgs> AdEventReceived;
		event EventHandler<AdModuleArgs> RewardVideoCompleted;
		event EventHandler<AdMessageReceivedArgs> LogReceived;

		void Init( InitOrientation initialOrientation );

		void GetDeviceId( Action<string> idReceivedCallback );

		void GeDataCollectionConsent( Action<bool> dataCollectionConsentReceivedCallback );

		void ShowFullScreenAd( AdType adType );

		bool IsFullScreenAdReady( AdType adType );

		bool IsBannerVisible { get; set; }

		float BannerScale { get; set; }

		int BannerWidth { get; set; }

		/// <summary>
		/// Read-only, while BannerWidth can be set, so the original size stays available after
		/// resizing.
		/// </summary>
		int OriginalBannerWidth { get; }

		int BannerHeight { get; set; }

		/// <summary>
		/// Read-only counterpart of BannerHeight, in the same way as OriginalBannerWidth.
		/// </summary>
		int OriginalBannerHeight { get; }

		int BannerPositionX { get; set; }

		int BannerPositionY { get; set; }

		HorizontalAlignment BannerAlignHorizontal { get; set; }

		VerticalAlignment BannerAlignVertical { get; set; }

		void ResetBannerSettings();

		int DefaultFullscreenTimeout { get; set; }

		bool IsInitiated { get; }

		void RemoveAds();

		void RotateBanner( Rotation side );

		bool IsLogEnabled { get; set; }

		InterstitialStatus GetInterstitialStatus( AdType adType );

		/// <summary>
		/// Adds one AdType to the set of interstitial kinds the client handles.
		/// </summary>
		void AddSupportedInterstitialType( AdType adType );

		/// <summary>
		/// Takes a map from int keys to bool flags; SetInterNetworksConfig takes the same shape for
		/// interstitials.
		/// </summary>
		void SetBannerNetworksConfig( IDictionary<int, bool> bannerNetworksConfig );

        void SetInterNetworksConfig(IDictionary<int, bool> interNetworksConfig);

        void DeInit();

	}
}
