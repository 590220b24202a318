/*
 * Sends analytics to Infinario. Init fetches the shared client and initializes it with the project
 * token, and the other methods forward customer properties, events, and session start, end, pause
 * and status to that client. Init has to run first, because every other forwarding call
 * dereferences the client it sets. LogApplicationVersion also stores the version that StartSession
 * later sends, so calling it first keeps game_version from being null.
 */
using System.Collections.Generic;
using Infinario;
using CalveVel.Users;

namespace CalveVel.Analitycs.Wrappers
{
    public class InfinarioAnalyticsWrapper : IAnalyticsWrapper
    {
        public InfinarioAnalyticsWrapper(string projectToken)
        {
            _projectToken = projectToken;
        }

        public void Init()
        {
            _infinario = global::Infinario.Infinario.GetInstance();
            _infinario.Initialize(_projectToken);
        }

        public void LogApplicationVersion(string version)
        {
            _infinario.Update(new Dictionary<string, object>
            {
                {"game_version", version}
            });

            _bundleVersion = version;
        }

        public void LogDeviceInfo(DeviceInfo info)
        {
            _infinario.Update(new Dictionary<string, object>
            {
                {"platfrom", info.Platform},
                {"device_model", info.Name},
                {"device_os", info.OS}
            });
        }

        public void Update(Dictionary<string, object> parameters)
        {
            _infinario.Update(parameters);
        }

        public void LogEvent(string eventId, Dictionary<string, object> parameters)
        {
            _infinario.Track(eventId, parameters);
        }

        public void StartSession()
        {
            // Identify only re-identifies when the device id differs from the last one sent.
            Identify(UIDUtility.GetDeviceID());

            _infinario.TrackSessionStart(new Dictionary<string, object>
            {
                {"game_version", _bundleVersion}
            });
        }

        public void StopSession()
        {
            _infinario.TrackSessionEnd();
        }

        public void LogUserInfo(UserInfo info)
        {
            // Split always returns at least one element, so the first name is always set. "Ann Lee
            // Smith" gives first_name "Ann" and last_name "Lee", and "Smith" is dropped; "Ann"
            // alone gives a null last_name.
            var names = info.Name.Split(' ');
            // A Gender value at or below zero is sent as null, and any other value as its
            // lowercased text.
            _infinario.Update(new Dictionary<string, object>{
                    {"first_name",      names.Length > 0 ? names[0] : null},
                    {"last_name",       names.Length > 1 ? names[1] : null},
                    {"gender",          info.Gender <= 0 ? null : info.Gender.ToString().ToLower()},
                    {"age",             info.Age},
                });
        }

        public void SessionStatus(bool status)
        {
            _infinario.SessionStatus(status);
        }

        public void PauseSession(bool pauseOn)
        {
            _infinario.SetSenderPause(pauseOn);
        }

        public void ForseUnpause()
        {
            _infinario.ForseUnpause();
        }

        public string GetBundleVersion()
        {
            return _bundleVersion;
        }
        
        public void LogUserInfo(UnityEngine.Store.UserInfo info) {
        }

        public void SetUniqueId(string uid) {
        }


        #region Additional methods

        private void Identify(string id)
        {
            // An empty stored id always passes this test, so an empty id is re-sent on every call;
            // otherwise an equal id skips the call.
            if (string.IsNullOrEmpty(_identityId) || !_identityId.Equals(id))
            {
                _identityId = id;
                _infinario.Identify(_identityId);
            }
        }

        #endregion

        #region Variables and Behaviours

        private readonly string _projectToken;
        private string _bundleVersion;
        private global::Infinario.Infinario _infinario;
        private string _identityId;

        #endregion
    }
}
