/*
 * Controls the map screen's social button. Anonymous users are asked to connect a Facebook
 * account, and other users are sent to a community page. For Facebook users with an active promo,
 * the promo link is shown on the button. The promo is turned off after the first click, and it is
 * checked again whenever the network becomes available.
 */
using BubbleBirds5.Controller;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.View.Facebook;
using Controller;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Singleton;

namespace View.Map.Controls
{
    public sealed class FBBtnMapController : IFBBtnMapController
    {
        // Fields
        private const string ANALYTICS_FB_CONNECT_SRC = "Settings";
        private const string ANALYTICS_FB_BTN_CLICK = "community";
        private const string FB_COMMUNITY_PAGE = "https://www.facebook.com/example-community-page/";

        private BubbleBirds5.View.Facebook.FBBtnMapView _btnViewReference;
        private bool _checkInProgress;

        /// <summary>
        /// Promo link from the last successful check. It is not cleared when the promo is turned
        /// off, so OpenCommunity keeps preferring it.
        /// </summary>
        private string _promoUrl;

        // Methods
        public void Init(FBBtnMapView btnViewReference)
        {
            _btnViewReference = btnViewReference;
            // Removing the handler before adding it keeps a repeated Init from subscribing the
            // same handler twice on one view.
            _btnViewReference.OnClick -= OnFbButtonClick;
            _btnViewReference.OnClick += OnFbButtonClick;

            CheckFBPromo();

            BubbleBirds5.GlobalEvents.GEvents.AddListener<GE_Common.NetworkStateChange>(OnChangeNetworkState);
        }
        
        public void CheckFBPromo()
        {
            // The promo state is changed only for Facebook users with the promo enabled. Otherwise
            // the view keeps its current promo state.
            if (PermanentSingleton<ProfileController>.Instance.Current.User.Type == CalveVel.Users.UserType.Facebook
                && PermanentSingleton<FBManager>.Instance.GetPromoController().IsPromoEnabled)
            {
                _promoUrl = PermanentSingleton<FBManager>.Instance.GetPromoController().GetPromoUrl();
                // The button shows the promo state only when the controller returned a non-empty
                // link.
                _btnViewReference.SetFBPromoState(!string.IsNullOrEmpty(_promoUrl));
            }
        }

        private void OnChangeNetworkState(GE_Common.NetworkStateChange netStateData)
        {
            if (netStateData.isNetworkAvaliable)
                CheckFBPromo();
        }

        private void OnFbButtonClick()
        {
            // Only Anonymus users are sent to connect, and every other user type opens the
            // community page.
            if (PermanentSingleton<ProfileController>.Instance.Current.User.Type == CalveVel.Users.UserType.Anonymus)
            {
                ConnectToFB();
            }
            else
            {
                OpenCommunity();
            }

            // The promo is turned off in the view and in the promo controller after any click,
            // including a click that only started a Facebook connect.
            if (!string.IsNullOrEmpty(_promoUrl) && PermanentSingleton<FBManager>.Instance.GetPromoController().IsPromoEnabled)
            {
                _btnViewReference.SetFBPromoState(false);
                PermanentSingleton<FBManager>.Instance.GetPromoController().IsPromoEnabled = false;
            }
        }

        private void ConnectToFB()
        {
            PermanentSingleton<ProfileController>.Instance.ConnectFB(null, ANALYTICS_FB_CONNECT_SRC);
        }

        private void OpenCommunity()
        {
            PermanentSingleton<AnalyticsController>.Instance.LogButtonClick(ANALYTICS_FB_BTN_CLICK);

            // The promo link is used when present, and the default community page is used
            // otherwise.
            UnityEngine.Application.OpenURL(!string.IsNullOrEmpty(_promoUrl) ? _promoUrl : FB_COMMUNITY_PAGE);
        }
    }
}
