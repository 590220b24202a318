/*
 * Fetches a remote JSON settings file for Facebook users and keeps its "promoUrl" value for
 * GetPromoUrl. The constructor tries once and subscribes to network changes, so each time the
 * network comes back another attempt is made while no check is running. A reply with the key
 * stores the URL, a reply without it clears the URL and ends the subscription, and a failed
 * request clears the URL but keeps listening.
 */
using BubbleBirds5.Controller;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Model;
using Boomlagoon.JSON;
using CalveVel.Helpers.FileSystem;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Network;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;

namespace CalveVel.Helpers.XSF.Model
{
    public sealed class FbPromoController : IFbPromoController
    {
        private const string FB_PROMO_SETTINGS_URL = "FBSources/Settings/fbPromoSettings.json";
        private const string FB_PROMO_JSON_URL_KEY = "promoUrl";

        private bool _checkInProgress;
        private string _promoUrl;

        public FbPromoController()
        {
            IsPromoEnabled = true;
            CheckPromoData();
            GEvents.AddListener<GE_Common.NetworkStateChange>(OnChangeNetworkState);
        }

        public bool IsPromoEnabled { get; set; }

        public string GetPromoUrl()
        {
            // Null until the first reply arrives, and empty after a failed or keyless one.
            return _promoUrl;
        }

        private void CheckPromoData()
        {
            // Users who are not on Facebook, an offline network or a request already in flight all
            // skip the fetch.
            if (_checkInProgress || !PermanentSingleton<XSFNetworkManager>.Instance.IsNetworkAvailable ||
                PermanentSingleton<ProfileController>.Instance.Current.User.Type != Users.UserType.Facebook)
                return;

            _checkInProgress = true;
            PermanentSingleton<XSFHttpManager>.Instance.GetFileAsJson(
                FB_PROMO_SETTINGS_URL, OnFbPromoReceived, null, FileRequestMode.Remote);
        }

        private void OnFbPromoReceived(HttpResult result)
        {
            _checkInProgress = false;

            if (result.ResponseState == HttpResult.ResponseStatesEnum.OK)
            {
                var json = JSONObject.Parse(result.ResponseString);

                if (json.ContainsKey(FB_PROMO_JSON_URL_KEY))
                {
                    _promoUrl = json.GetString(FB_PROMO_JSON_URL_KEY);
                    return;
                }

                GEvents.RemoveListener<GE_Common.NetworkStateChange>(OnChangeNetworkState);
            }

            _promoUrl = string.Empty;
        }

        private void OnChangeNetworkState(GE_Common.NetworkStateChange netStateData)
        {
            if (netStateData.isNetworkAvaliable)
            {
                CheckPromoData();
            }
        }
    }
}
