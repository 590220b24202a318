/*
 * Shows and hides the ad banner through the ad client and broadcasts visibility changes as a
 * global event. Init must run first: it stores the ad client and the enable checker and subscribes
 * to loading-screen events, which Dispose removes. A show request made during a loading screen is
 * remembered and replayed when loading finishes, and a loading screen appearing hides a visible
 * banner. Every actual change goes through SetBannerVisibility, which keeps IsBannerShowed in step
 * with the client.
 */
using CalveVel.Helpers.Singleton;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GEventsAds;
using static BubbleBirds5.GlobalEvents.GE_Common;
using BubbleBirds5.Settings;
using BubbleBirds5.Controller;
using BubbleBirds5.Logger;
using BubbleBirds5.Model.Permanents;


namespace Controller
{
    public sealed class BannerVisibilityManager : IBannerVisibilityManager
    {
        /// <summary>
        /// Minimum level number passed to the enable checker; below it the banner is not shown.
        /// </summary>
        private const int BANNER_ENABLED_LEVEL = 5;

        /// <summary>
        /// Set when ShowBanner is deferred by a loading screen; cleared by HideBanner and by every
        /// visibility change.
        /// </summary>
        private bool _isBannerShowRequired = false;

        private Melteria.AdClient.IAdClient _adClientReference = null;

        private IAdEnableChecker _adEnableChecker;

        bool _initialized = false;

        /// <summary>
        /// Carries HideBanner's needEvent argument into SetBannerVisibility for that one hide;
        /// reset there.
        /// </summary>
        bool _needHideEvent = false;

        private Melteria.Logger.Logic.LogProvider.CustomLogProvider _logger
        {
            get
            {
                // Creates a new log provider on each access when no logger is registered.
                return PermanentSingleton<LoggerController>.Instance.Logger ?? new Melteria.Logger.Logic.LogProvider.CustomLogProvider(true);
            }
        }

        public bool IsBannerShowed
        {
            get;
            private set;
        }

        public void Init(Melteria.AdClient.IAdClient adClientReference, IAdEnableChecker adEnableChecker)
        {
            _adClientReference = adClientReference;
            _adEnableChecker = adEnableChecker;

            _initialized = true;

            GEvents.AddListener<GE_Common.ChangeShowLoading>(OnLoadingWindowShow);
            GEvents.AddListener<GE_Common.LoadingHideComplete>(OnLoadingWindowHide);
        }

        public void ShowBanner()
        {
            _logger.LogFormat(this, "BannerVisibilityManager. ShowBanner. _initialized = {0}", _initialized);

            if (!_initialized)
                return;

            // The banner is refused when ads are disabled, in the bonus location or space scenes,
            // or when it is already shown. Nothing is remembered for later in these cases.
            if (!_adEnableChecker.CheckAdEnabled(BANNER_ENABLED_LEVEL) || 
                PermanentSingleton<CalveVel.Controller.NavigationManager>.Instance.CurrentTypeScene == CalveVel.Application.TypeScenes.bonusLocation ||
                PermanentSingleton<CalveVel.Controller.NavigationManager>.Instance.CurrentTypeScene == CalveVel.Application.TypeScenes.space ||
                IsBannerShowed)
            {
                _logger.LogFormat(this, "BannerVisibilityManager. ShowBanner ignored (_initialized = {0}, CheckAdEnabled = {1}, IsBannerShowed = {2}, GameplaySettings.Game.GameMode = {3})", _initialized, _adEnableChecker.CheckAdEnabled(BANNER_ENABLED_LEVEL), IsBannerShowed, GameplaySettings.Game.GameMode);
                return;
            }

            // A request that passes every check while the loading screen is up is deferred instead
            // of dropped.
            if(PermanentSingleton<CalveVel.Controller.LoadingController>.Instance.Showed)
            {
                _logger.LogFormat(this, "BannerVisibilityManager. ShowBanner delayed (_isLoadingScreenDisplayed = {0})", PermanentSingleton<CalveVel.Controller.LoadingController>.Instance.Showed);
                _isBannerShowRequired = true;
                return;
            }

            SetBannerVisibility(true);
        }

        public void HideBanner(bool needEvent = true)
        {
            // Cleared first so a pending deferred show is cancelled even when there is no banner
            // to hide.
            _isBannerShowRequired = false;

            if (!_initialized || !IsBannerShowed)
            {
                _logger.LogFormat(this, "BannerVisibilityManager. HideBanner ignored _initialized = {0}, IsBannerShowed = {1}", _initialized, IsBannerShowed);
                return;
            }

			_needHideEvent = needEvent;

			SetBannerVisibility(false);
        }

        public void Dispose()
        {
            GEvents.RemoveListener<GE_Common.ChangeShowLoading>(OnLoadingWindowShow);
            GEvents.RemoveListener<GE_Common.LoadingHideComplete>(OnLoadingWindowHide);
        }

        /// <summary>
        /// Acts on the loading controller's current state; the event's flag is only logged.
        /// </summary>
        private void OnLoadingWindowShow(GE_Common.ChangeShowLoading eventData)
        {
            _logger.LogFormat(this, "BannerVisibilityManager. OnLoadingStateChange({0}), _isBannerShowRequired = {1}", eventData.isShow, _isBannerShowRequired);

            if (PermanentSingleton<CalveVel.Controller.LoadingController>.Instance.Showed)
            {
				// Hiding here clears _isBannerShowRequired, so a banner hidden by a loading screen
				// is not reshown when loading ends unless ShowBanner is called again.
				HideBanner(true);
            }
        }

	    private void OnLoadingWindowHide(GE_Common.LoadingHideComplete eventData)
	    {
		    if (_isBannerShowRequired)
		    {
				ShowBanner();
		    }
	    }

        private void SetBannerVisibility(bool isVisible)
        {
            _logger.LogFormat(this, "BannerVisibilityManager. SetBannerVisibility ({0})", isVisible);
            IsBannerShowed = isVisible;

            _adClientReference.IsBannerVisible = IsBannerShowed;

            // Showing always reports the event; hiding reports it only when the caller asked for
            // it.
            if (isVisible || _needHideEvent)
            {
            	var ge = new GEventsAds.BannerVisibilityChange();
				ge.IsShowed = IsBannerShowed;
				GEvents.Report(ge);
            }

            _isBannerShowRequired = false;
            _needHideEvent = false;
        }

    }
}
