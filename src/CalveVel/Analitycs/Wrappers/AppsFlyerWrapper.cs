/*
 * Forwards analytics events to the AppsFlyer SDK. Init sets up the SDK once with the app id, the
 * dev key, a consent-based tracking flag and the device id as customer id, then logs a session
 * start. LogEvent converts parameter values to strings before sending, and the session, device and
 * user methods do nothing for this backend.
 */
using System.Collections.Generic;
using CalveVel.Helpers.GDPR;
using CalveVel.Users;
using Melteria.Gdpr;

namespace CalveVel.Analitycs.Wrappers
{
    public class AppsFlyerWrapper : IAnalyticsWrapper
    {
        public AppsFlyerWrapper(string appDevKey, string appId)
        {
            _devKey = appDevKey;
            _appId = appId;
        }

        public void Init()
        {
            // Repeat calls return here, so the SDK is configured and the start_session event is
            // sent only once per wrapper instance.
            if (_isAppsflyerInited)
            {
                return;
            }

            AppsFlyer.setAppID(_appId);
            AppsFlyer.init(_devKey, "AppsFlyerTrackerCallbacks");
            // Device tracking is disabled for every consent status other than Approved.
            AppsFlyer.setDeviceTrackingDisabled(GdprManager.GetUserConsentStatus() != UserConsentStatus.Approved);
            SetCustomUserId(UIDUtility.GetDeviceID());
            LogEventInner(EventConsts.StartSession, new Dictionary<string, string>());
            _isAppsflyerInited = true;
        }

        public void LogEvent(string eventId, Dictionary<string, object> eventParams)
        {
            var logParams = new Dictionary<string, string>();
            foreach (var e in eventParams)
            {
                // Each value goes through ToString, so a null value throws NullReferenceException,
                // and a number such as 3 is sent as "3".
                logParams.Add(e.Key, e.Value.ToString());
            }
            LogEventInner(eventId, logParams);
        }

        public string GetAppId()
        {
            return _appId;
        }

        public string GetApiToken()
        {
            return AppsFlyer.getAppsFlyerId();
        }

        /// <summary>
        /// This and the following interface members are empty for this backend, so calls to them
        /// have no effect.
        /// </summary>
        public void LogApplicationVersion(string version)
        {
        }

        public void LogDeviceInfo(DeviceInfo info)
        {
        }

        public void LogUserInfo(UserInfo info)
        {
        }

        public void SetUniqueId(string uid)
        {
        }

        public void Update(Dictionary<string, object> parameters)
        {
        }

        public void StartSession()
        {
        }

        public void StopSession()
        {
        }

        public void SessionStatus(bool status)
        {
        }

        public void PauseSession(bool pauseOn)
        {
        }

        public void ForseUnpause()
        {
        }

        #region Additional methods

        private void LogEventInner(string eventId, Dictionary<string, string> parameters)
        {
            AppsFlyer.trackRichEvent(eventId, parameters);
        }

        private void SetCustomUserId(string id)
        {
            AppsFlyer.setCustomerUserID(id);
        }
        #endregion Additional methods

        #region Variables and Behaviours

        private readonly string _devKey;
        private readonly string _appId;
        private bool _isAppsflyerInited;

        #endregion
    }
}
