/*
 * Wraps a platform ad client behind IAdClient. Init wires the callback listener's events and
 * starts the platform; DeInit unwires them, resets the statuses and disposes the platform. Raw
 * listener callbacks become the public events, and each ad event string is parsed into an event
 * type, an ad type and a network id. Each full-screen type registered with
 * AddSupportedInterstitialType has a status of NotLoaded, Loading or Loaded. Loads start when init
 * completes and are rescheduled through the delayed-action scheduler after a close or a failure.
 * Banner settings and network configs pass straight through to the platform client.
 */
using System;
using System.Collections.Generic;
using Melteria.AdClient.Async;
using Melteria.AdClient.Callbacks;
using Melteria.AdClient.Consts;
using Melteria.AdClient.Platforms;

namespace Melteria.AdClient {

	/// <summary>
	/// The ad client the game holds: drives the platform client, turns its raw callbacks into the
	/// public events, and keeps every supported full-screen type loaded, loading it again after it
	/// closes or fails.
	/// </summary>
	public class AdClientWrapper : IAdClient {

		private readonly IPlatformAdClient _platformAdClient;
		private readonly IAdClientCallbackListener _callbackListener;
		private readonly IDelayedActionScheduler _scheduler;
		private readonly string _appVersion;
		/// <summary>
		/// Holds only types added through AddSupportedInterstitialType; other types can be shown
		/// and reported but are never loaded or tracked here.
		/// </summary>
		private readonly Dictionary<AdType, InterstitialStatus> _interstitialStatuses = new Dictionary<AdType, InterstitialStatus>();
		/// <summary>
		/// Only the latest GetDeviceId callback is kept, so a second call before the reply replaces
		/// the first and only the newer one hears the reply.
		/// </summary>
		private Action<string> _idReceivedCallback;
		private Action<bool> _dataCollectionConsentReceivedCallback;
		/// <summary>
		/// Kept locally so that Init can hand the value to the platform even when it was set before
		/// Init.
		/// </summary>
		private bool _isLogEnabled;

		public AdClientWrapper( IPlatformAdClient platformAdClient, IAdClientCallbackListener callbackListener, IDelayedActionScheduler scheduler, string appVersion ) {
			_platformAdClient = platformAdClient;
			_callbackListener = callbackListener;
			_scheduler = scheduler;
			_appVersion = appVersion;
		}

		public event EventHandler AdCreateCompleted;
		public event EventHandler AdInitCompleted;
		public event EventHandler<AdEventArgs> AdEventReceived;
		public event EventHandler<AdModuleArgs> RewardVideoCompleted;
		public event EventHandler<AdMessageReceivedArgs> LogReceived;

		public bool IsInitiated { get; private set; }

		public bool IsLogEnabled {
			get { return _isLogEnabled; }
			set {
				_isLogEnabled = value;
				_platformAdClient.LogEnabled = value;
			}
		}

		public void Init( InitOrientation initialOrientation ) {
			// A second Init is ignored, so the listener events are never subscribed twice.
			if ( IsInitiated )
				return;

			// The listener may call back from inside the platform's Init, so it is wired first.
			_callbackListener.AdCreateComplete += OnAdCreateComplete;
			_callbackListener.AdInitComplete += OnAdInitComplete;
			_callbackListener.AdEventAction += OnAdEvent;
			_callbackListener.RewardVideoComplete += OnRewardVideoComplete;
			_callbackListener.DeviceIdReceived += OnDeviceIdReceived;
			_callbackListener.GDPRConsentReceived += OnGDPRConsentReceived;
			// Set before the platform's Init so that a completion callback arriving during that
			// call passes the IsInitiated guard in LoadFullScreenAd.
			IsInitiated = true;

			_platformAdClient.Init( _appVersion, initialOrientation, _isLogEnabled );
		}

		public void DeInit() {
			if ( !IsInitiated )
				return;

			_callbackListener.AdCreateComplete -= OnAdCreateComplete;
			_callbackListener.AdInitComplete -= OnAdInitComplete;
			_callbackListener.AdEventAction -= OnAdEvent;
			_callbackListener.RewardVideoComplete -= OnRewardVideoComplete;
			_callbackListener.DeviceIdReceived -= OnDeviceIdReceived;
			_callbackListener.GDPRConsentReceived -= OnGDPRConsentReceived;
			IsInitiated = false;
			// Iterates over a copy of the keys so the dictionary is not written while its own key
			// collection is enumerated. Resetting to NotLoaded lets the next OnAdInitComplete load
			// each type again, since LoadFullScreenAd skips any type that is not NotLoaded.
			foreach ( AdType adType in new List<AdType>( _interstitialStatuses.Keys ) )
				_interstitialStatuses[adType] = InterstitialStatus.NotLoaded;

			_platformAdClient.Dispose();
		}

		public void GetDeviceId( Action<string> idReceivedCallback ) {
			_idReceivedCallback = idReceivedCallback;
			_platformAdClient.GetDeviceID();
		}

		public void GeDataCollectionConsent( Action<bool> dataCollectionConsentReceivedCallback ) {
			_dataCollectionConsentReceivedCallback = dataCollectionConsentReceivedCallback;
			_platformAdClient.GetUserGDPRConsent();
		}

		public void ShowFullScreenAd( AdType adType ) {
			// A shown ad is used up; the next one loads after it closes.
			if ( _interstitialStatuses.ContainsKey( adType ) )
				_interstitialStatuses[adType] = InterstitialStatus.NotLoaded;

			// Types missing from the status map are shown without any status change.
			_platformAdClient.ShowFullScreenAd( adType );
		}

		public bool IsFullScreenAdReady( AdType adType ) {
			// Asks the platform rather than the status map, so the answer can differ from
			// GetInterstitialStatus. Before Init or after DeInit it is false.
			return IsInitiated && _platformAdClient.CheckFullScreenAd( adType );
		}

		public InterstitialStatus GetInterstitialStatus( AdType adType ) {
			InterstitialStatus status;
			// An untracked type reports NotLoaded, the same as a tracked type that has not loaded.
			return _interstitialStatuses.TryGetValue( adType, out status ) ? status : InterstitialStatus.NotLoaded;
		}

		public void AddSupportedInterstitialType( AdType adType ) {
			if ( _interstitialStatuses.ContainsKey( adType ) )
				return;

			// After Init, even before init completes, loading starts at once; before Init the type
			// waits for OnAdInitComplete. A duplicate add changes nothing.
			_interstitialStatuses.Add( adType, InterstitialStatus.NotLoaded );
			if ( IsInitiated )
				LoadFullScreenAd( adType );
		}

		/// <summary>
		/// These banner members hold no state here; each get and set goes straight to the platform
		/// client.
		/// </summary>
		public bool IsBannerVisible {
			get { return _platformAdClient.IsBannerVisible; }
			set { _platformAdClient.IsBannerVisible = value; }
		}

		public float BannerScale {
			get { return _platformAdClient.BannerScale; }
			set { _platformAdClient.BannerScale = value; }
		}

		public int BannerWidth {
			get { return _platformAdClient.BannerWidth; }
			set { _platformAdClient.BannerWidth = value; }
		}

		public int OriginalBannerWidth {
			get { return _platformAdClient.OriginalBannerWidth; }
		}

		public int BannerHeight {
			get { return _platformAdClient.BannerHeight; }
			set { _platformAdClient.BannerHeight = value; }
		}

		public int OriginalBannerHeight {
			get { return _platformAdClient.OriginalBannerHeight; }
		}

		public int BannerPositionX {
			get { return _platformAdClient.BannerPositionX; }
			set { _platformAdClient.BannerPositionX = value; }
		}

		public int BannerPositionY {
			get { return _platformAdClient.BannerPositionY; }
			set { _platformAdClient.BannerPositionY = value; }
		}

		public HorizontalAlignment BannerAlignHorizontal {
			get { return _platformAdClient.BannerAlignHorizontal; }
			set { _platformAdClient.BannerAlignHorizontal = value; }
		}

		public VerticalAlignment BannerAlignVertical {
			get { return _platformAdClient.BannerAlignVertical; }
			set { _platformAdClient.BannerAlignVertical = value; }
		}

		public void ResetBannerSettings() {
			_platformAdClient.ResetBannerSettings();
		}

		public int DefaultFullscreenTimeout {
			get { return _platformAdClient.FullscreenTimeout; }
			set { _platformAdClient.FullscreenTimeout = value; }
		}

		public void RemoveAds() {
			_platformAdClient.RemoveAds();
		}

		public void RotateBanner( Rotation side ) {
			_platformAdClient.RotateBanner( side );
		}

		public void SetBannerNetworksConfig( IDictionary<int, bool> bannerNetworksConfig ) {
			_platformAdClient.SetBannerNetworksConfig( bannerNetworksConfig );
		}

		public void SetInterNetworksConfig( IDictionary<int, bool> interNetworksConfig ) {
			_platformAdClient.SetInterNetworksConfig( interNetworksConfig );
		}

		private void LoadFullScreenAd( AdType adType ) {
			// Only tracked types load, one request at a time, and nothing loads after DeInit.
			if ( !IsInitiated || !_interstitialStatuses.ContainsKey( adType ) || _interstitialStatuses[adType] != InterstitialStatus.NotLoaded )
				return;

			// Marked Loading before the platform call, so a Cached or Failed event raised inside
			// that call sets the final status instead of being overwritten afterwards.
			_interstitialStatuses[adType] = InterstitialStatus.Loading;
			_platformAdClient.LoadFullScreenAd( adType );
		}

		private void OnAdCreateComplete() {
			if ( AdCreateCompleted != null )
				AdCreateCompleted( this, EventArgs.Empty );
		}

		private void OnAdInitComplete() {
			// A copy of the keys is iterated because LoadFullScreenAd writes each status. Types
			// already Loading or Loaded are skipped by its guard, so a repeated completion starts
			// no second request.
			foreach ( AdType adType in new List<AdType>( _interstitialStatuses.Keys ) )
				LoadFullScreenAd( adType );

			if ( AdInitCompleted != null )
				AdInitCompleted( this, EventArgs.Empty );
		}

		/// <summary>
		/// The native side sends "&lt;AdEventType&gt;,&lt;AdType&gt;,&lt;network id&gt;".
		/// </summary>
		private void OnAdEvent( string message ) {
			// A null message becomes an empty array so it falls into the unknown-event branch
			// instead of throwing.
			string[] parts = message == null ? new string[0] : message.Split( ',' );
			AdEventType eventType;
			AdType adType;
			// Both names must parse. Enum.TryParse also accepts numeric text, so "0,1" parses to
			// enum values 0 and 1. Fewer than two parts, or an unparsable part, is only logged and
			// raises no event.
			if ( parts.Length < 2 || !Enum.TryParse( parts[0], out eventType ) || !Enum.TryParse( parts[1], out adType ) ) {
				Log( "Unknown ad event: " + message );
				return;
			}

			// The network id is optional: a message with only two parts gives an empty netId, and
			// any parts after the third are ignored.
			string netId = parts.Length > 2 ? parts[2] : string.Empty;
			Log( string.Format( "Ad event {0} for {1} from network {2}", eventType, adType, netId ) );

			// Status changes apply only to tracked types. Event types other than Cached, Closed
			// and Failed leave the status as it is.
			if ( _interstitialStatuses.ContainsKey( adType ) ) {
				switch ( eventType ) {
					case AdEventType.Cached:
						_interstitialStatuses[adType] = InterstitialStatus.Loaded;
						break;

					case AdEventType.Closed:
						_interstitialStatuses[adType] = InterstitialStatus.NotLoaded;
						// When the delayed load fires, LoadFullScreenAd rechecks its guard, so a
						// DeInit or a load started in the meantime turns it into a no-op.
						_scheduler.Schedule( () => LoadFullScreenAd( adType ), Consts.Consts.AD_LOADING_SHORT_INTERVAL );
						break;

					case AdEventType.Failed:
						_interstitialStatuses[adType] = InterstitialStatus.NotLoaded;
						// A failure waits the longer AD_LOADING_INTERVAL, not the short interval
						// used after a close.
						_scheduler.Schedule( () => LoadFullScreenAd( adType ), Consts.Consts.AD_LOADING_INTERVAL );
						break;
				}
			}

			// Raised for tracked and untracked types alike, after the status update, so handlers
			// already see the new status.
			if ( AdEventReceived != null )
				AdEventReceived( this, new AdEventArgs( eventType, adType, netId ) );
		}

		private void OnRewardVideoComplete( string message ) {
			if ( RewardVideoCompleted != null )
				RewardVideoCompleted( this, new AdModuleArgs( message ) );
		}

		private void OnDeviceIdReceived( string deviceId ) {
			if ( _idReceivedCallback != null )
				_idReceivedCallback( deviceId );
		}

		private void OnGDPRConsentReceived( bool consent ) {
			if ( _dataCollectionConsentReceivedCallback != null )
				_dataCollectionConsentReceivedCallback( consent );
		}

		private void Log( string message ) {
			// Messages are dropped unless logging is enabled and someone is listening.
			if ( _isLogEnabled && LogReceived != null )
				LogReceived( this, new AdMessageReceivedArgs( message ) );
		}
	}
}
