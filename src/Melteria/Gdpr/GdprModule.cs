/*
 * Runs the consent check. Init stores the settings and posts a check to the server, and the
 * response decides between notifying listeners at once and showing the popup. When the popup
 * answers, the consent is stored in PlayerPrefs, posted to the server and passed to listeners. If
 * the check request fails, the last stored consent and required flag are reported instead. Init
 * must come before anything that reaches Send or Log, since both read the init data.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using UnityEngine;
using UnityEngine.Networking;

namespace Melteria.Gdpr {
    /// <summary>
    /// Asks the server whether the device has given consent; when consent is required and not
    /// given, shows the popup from Resources and sends the answer back. Listeners hear the result,
    /// Undefined while the popup is open. The last known answer is kept in PlayerPrefs for when
    /// the server cannot be reached.
    /// </summary>
    public class GdprModule : MonoBehaviour, IGdprModule {
        /// <summary>
        /// Consent is stored as the UserConsentStatus integer and the required flag as 1 or 0. Both
        /// are read back only when the check request fails.
        /// </summary>
        const string ConsentPrefsKey = "gdpr_user_consent";
        const string RequiredPrefsKey = "gdpr_is_consent_required";

        public event EventHandler PopupShowed;
        public event EventHandler AcceptPressed;
        public event EventHandler LearnMorePressed;

        readonly List<IGdprConsentListener> _listeners = new List<IGdprConsentListener>();

        GdprInitData _data;
        string _popupPath;

        public void AddConsentListener(IGdprConsentListener listener) {
            // A listener added twice is notified once. A listener added after a result was
            // reported does not receive that result.
            if (!_listeners.Contains(listener)) {
                _listeners.Add(listener);
            }
        }

        public void Init(GdprInitData data, string popupPath = "") {
            _data = data;
            _popupPath = popupPath;
            Send("check", null, OnInitialResponse);
        }

        void OnInitialResponse(string response, string error) {
            if (error != null) {
                Log("GDPR check failed: " + error);
                // With nothing stored, this reports Undefined and not required.
                Notify(RestoreConsent(), PlayerPrefs.GetInt(RequiredPrefsKey, 0) == 1);
                return;
            }

            var json = JSONObject.Parse(response);
            var status = ParseStatus(json.GetString(GdprRequestsConsts.UserConsent));
            var required = json.GetBoolean("is_consent_required");
            // A missing view data field gives null, which GdprViewData replaces with the default
            // popup text.
            var viewData = json.ContainsKey(GdprRequestsConsts.ViewData) ? json.GetString(GdprRequestsConsts.ViewData) : null;
            var data = new InitialRequestResponseData(status, required, new GdprViewData(viewData));

            // The server's answer is stored before any popup, so a later offline start can report
            // it.
            StoreConsent(data.UserConsent, data.IsConsentRequired);
            // The popup opens when consent is required but not yet given, or whenever IsForcePopup
            // is set, even if consent is known.
            if ((data.IsConsentRequired && data.UserConsent == UserConsentStatus.Undefined) || _data.IsForcePopup) {
                if (ShowPopup(data.ViewData)) {
                    // While the popup is open, listeners get Undefined and required; the real
                    // answer follows through OnConsentReceived.
                    Notify(UserConsentStatus.Undefined, true);
                    return;
                }
            }

            // Also reached when the popup prefab cannot be loaded, so listeners still get the
            // server's status.
            Notify(data.UserConsent, data.IsConsentRequired);
        }

        bool ShowPopup(IGdprViewData viewData) {
            var prefab = Resources.Load<GameObject>(_popupPath);
            if (prefab == null) {
                Log("GDPR popup not found: " + _popupPath);
                return false;
            }

            var popup = Instantiate(prefab).GetComponent<GDPRPopupControllerBase>();
            popup.Init(viewData, OnConsentReceived);
            // The popup's button events are re-raised as this module's events, with this module as
            // the sender.
            popup.AcceptPressed += (sender, e) => Raise(AcceptPressed);
            popup.LearnMorePressed += (sender, e) => Raise(LearnMorePressed);
            popup.Show();
            Raise(PopupShowed);
            return true;
        }

        void OnConsentReceived(bool userConsent) {
            var status = userConsent ? UserConsentStatus.Approved : UserConsentStatus.Declined;
            // Stored locally before the send so the answer survives a failed request. Listeners
            // are notified without waiting for the server.
            StoreConsent(status, true);
            // The status is sent lowercased, so Approved becomes "approved", the same text
            // ParseStatus reads back.
            Send("consent", status.ToString().ToLowerInvariant(), (response, error) => {
                if (error != null) {
                    Log("GDPR consent not sent: " + error);
                }
            });
            Notify(status, true);
        }

        void Send(string action, string userConsent, Action<string, string> callback) {
            var form = new WWWForm();
            form.AddField("device_id", _data.DeviceId);
            if (userConsent != null) {
                form.AddField(GdprRequestsConsts.UserConsent, userConsent);
            }

            var request = UnityWebRequest.Post(string.Format("{0}/gdpr/{1}", _data.ServerUrl, action), form);
            // The timeout is in seconds, as UnityWebRequest.timeout expects, and 0 means no
            // timeout.
            request.timeout = _data.Timeout;
            // On success the callback gets the body and a null error. On failure it gets a null
            // body and an error that is never null, because a null error becomes an empty string,
            // so callers can test error != null.
            GdprUnityWebRequestObserver.Request(request)
                .OnSuccess(response => callback(response, null))
                .OnError(error => callback(null, error ?? string.Empty))
                .Send();
        }

        static UserConsentStatus ParseStatus(string value) {
            if (value == "approved") {
                return UserConsentStatus.Approved;
            }

            // Matching is exact and case-sensitive: "Approved" or a missing value gives Undefined.
            return value == "declined" ? UserConsentStatus.Declined : UserConsentStatus.Undefined;
        }

        static UserConsentStatus RestoreConsent() {
            // The stored integer is cast back as is, so it must be a value written by
            // StoreConsent.
            return (UserConsentStatus) PlayerPrefs.GetInt(ConsentPrefsKey, (int) UserConsentStatus.Undefined);
        }

        static void StoreConsent(UserConsentStatus status, bool required) {
            PlayerPrefs.SetInt(ConsentPrefsKey, (int) status);
            PlayerPrefs.SetInt(RequiredPrefsKey, required ? 1 : 0);
            // Saved at once so the values persist even if the app stops right afterwards.
            PlayerPrefs.Save();
        }

        void Notify(UserConsentStatus status, bool required) {
            // Iterates over a copy so a listener can add listeners during its callback without
            // breaking the loop.
            foreach (var listener in _listeners.ToArray()) {
                listener.ApplyUserConsent(status, required);
            }
        }

        void Raise(EventHandler handler) {
            if (handler != null) {
                handler(this, EventArgs.Empty);
            }
        }

        void Log(string message) {
            if (_data.IsDebug) {
                Debug.Log(message);
            }
        }
    }
}
