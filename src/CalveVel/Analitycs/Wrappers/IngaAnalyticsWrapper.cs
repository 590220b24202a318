/*
 * Sends analytics events through the UMD client. Init builds the client's options, including the
 * log folder under persistentDataPath and an IngaClientIO for file access, and creates the shared
 * instance that LogEvent then uses. Every logged event gets the AppsFlyer id attached, session
 * start and stop are sent as ordinary events, and the remaining interface members do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.SyleLin;
using Assets.SyleLin.Interfaces;
using CalveVel.Users;

namespace CalveVel.Analitycs.Wrappers {
	public class IngaAnalyticsWrapper : IAnalyticsWrapper
	{
        public IngaAnalyticsWrapper()
        {
        }

		public void Init() {
			// This yields "<persistentDataPath>/Data/IngaLogs/"; the trailing slash makes
			// IngaClientIO create the IngaLogs folder itself.
			string ingaLogsPath = string.Format("{0}/Data/{1}", UnityEngine.Application.persistentDataPath, "IngaLogs/");

            CalveVel.Analitycs.IngaClientIO clientIo = new IngaClientIO(ingaLogsPath);
            
			var options = new UMDOptions();
			options.ServerUrl = CalveVel.Helpers.XSF.XSFHttpConsts.XSF_URL;
			options.ClientIO = clientIo;
			options.DeviceHash = Assets.SyleLin.Tools.UMDTools.DeviceIdHash;
           
			options.AppId = "YOUR_APP_ID";
			options.AppVersion = BundleConsts.BUNDLE_VERSION;
			options.PlatformId = DeviceInfo.Current.Platform.ToLower();
			options.UserId = UIDUtility.GetDeviceID();;
			options.IOPath = ingaLogsPath;
			options.LogFileEnabled = false;
			options.LoggingLevel = UMDLoggingLevel.None;
			options.DetailedLogOfEventPackageBeforeSend = false;
			options.SchemaId = 2;
			UMD.InitInstance (options);
		}

		public void LogEvent(string eventId, Dictionary<string, object> parameters) {
            // A null dictionary is replaced by one holding only the AppsFlyer id. An existing
            // dictionary is changed in place, so the caller's own dictionary gains the key, and a
            // key that is already present is left unchanged.
            if (parameters == null)
            {
                parameters = new Dictionary<string, object> { { EventConsts.AppsflyerId, AppsFlyer.getAppsFlyerId() } };
            }
            else if (!parameters.ContainsKey(EventConsts.AppsflyerId))
            {
                parameters.Add(EventConsts.AppsflyerId, AppsFlyer.getAppsFlyerId());
            }

            UMD.Instance.LogEvent(eventId, parameters);
		}

        public void StartSession()
        {
            LogEvent(EventConsts.StartSession, new Dictionary<string, object> { { EventConsts.GameVersion, BundleConsts.BUNDLE_VERSION } });
        }

        public void StopSession()
        {
			// Passing null relies on LogEvent building the dictionary that carries the AppsFlyer
			// id.
			LogEvent(EventConsts.StopSession, null);
        }

        public void SessionStatus( bool status ) {}

        public void PauseSession(bool pauseOn) {} 

        public void ForseUnpause() {}       

        public void LogApplicationVersion(string version) {}

        public void LogDeviceInfo(DeviceInfo info) { }

        public void LogUserInfo(CalveVel.Users.UserInfo info) { }
        public void LogUserInfo(UnityEngine.Store.UserInfo info) { }

        public void SetUniqueId(string uid) { }

        public void Update(Dictionary<string, object> parameters) { }
	}
}
