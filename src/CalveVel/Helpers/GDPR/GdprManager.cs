/*
 * Starts the GDPR consent check for a device and calls one completion callback once a usable
 * consent answer arrives. CheckGdpr attaches a GdprModule to the same GameObject, registers this
 * object as its listener and initialises it; the module then reports back through
 * ApplyUserConsent. The last known status and whether consent is required are kept in static
 * fields, so any code can read them through the static getters and all instances share them.
 */
using System;
using UnityEngine;
using Utils;
using CalveVel.Helpers.XSF;
using Melteria.Gdpr;

namespace CalveVel.Helpers.GDPR
{
    public sealed class GdprManager : MonoBehaviour, IGdprConsentListener
    {
        /// <summary>
        /// Starts as Approved and changes only when a defined status is reported.
        /// </summary>
        static private UserConsentStatus _consentStatus = UserConsentStatus.Approved;

        private const string PopupPrefabPath = "GDPR/UI/GDPR_Panel";
        private const int Timeout = 8;

        static private bool _consentRequired;

        private Action _checkCompleteCallback;

        private ConsentReceivedCallback _storedCallback;

        private bool _enableLog = false;

        public void CheckGdpr(string deviceId, Action checkCompleteCallback)
        {
            if (_enableLog)
            {
                Debug.LogFormat("GDPR CheckGdpr: dev id = {0}, ", deviceId);
            }
            _checkCompleteCallback = checkCompleteCallback;

            GdprModule gdprModule = gameObject.GetOrAddComponent<GdprModule>();
            gdprModule.AddConsentListener(this);
            gdprModule.Init(new GdprInitData(deviceId, XSFHttpConsts.XSF_URL, _enableLog, Timeout, false), PopupPrefabPath);
        }

        public void ApplyUserConsent(UserConsentStatus status, bool isUserConsentRequired)
        {
            if (_enableLog)
            {
                Debug.LogFormat("GDPR ApplyUserConsent: {0} isReqired: {1}, deviceID: {2}", status, isUserConsentRequired, UIDUtility.GetDeviceID());
            }
            
            _consentRequired = isUserConsentRequired;
            // An undefined status while consent is required holds the callback back until a later
            // call reports a defined status or no requirement.
            if (status == UserConsentStatus.Undefined && isUserConsentRequired)
            {
                return;
            }

            // Undefined with no requirement completes the check without changing the stored
            // status.
            if (status != UserConsentStatus.Undefined)
            {
                _consentStatus = status;
            }
            InvokeCallbacks();
        }
        
        public static UserConsentStatus GetUserConsentStatus()
        {
            return _consentStatus;
        }

        public static bool IsUserConcentRequired()
        {
            return _consentRequired;
        }

        private void InvokeCallbacks()
        {
            if (_enableLog)
            {
                Debug.Log("GDPR InvokeCallbacks");
            }
            
            if (_checkCompleteCallback != null)
            {
                _checkCompleteCallback();
            }

            // Clearing the callback makes it fire at most once per CheckGdpr call.
            _checkCompleteCallback = null;
        }
    }
}
