/*
 * Supplies the XSF client with fixed settings and with identity values, keeping the Facebook id,
 * Facebook token and session id in PlayerPrefs. Each identity getter loads lazily: it reads
 * PlayerPrefs only while its cached field is null or empty. The Update methods write both the
 * field and PlayerPrefs, so later reads return the new value without another lookup. The class
 * also serves as its own IDataStorage, a plain key-value store over PlayerPrefs.
 */
using UnityEngine;
using Melteria.XsfClient.Dependencies;
using CalveVel.Helpers.XSF;
using Calvevel.Xsf.Model;

namespace Calvevel.Xsf 
{
    internal class XsfInteractionDependency : IXsfEditableDependencies, IDataStorage
    {
        private const string FbIdKey =  "stored_fb_id";
        private const string FbTokenKey =  "stored_fb_token";
        private const string XsfSidKey =  "stored_xsf_sid";

        private string _deviceId;
		private string _fbId;
		private string _fbToken;
        private string _xsfSid;
        
        public XsfInteractionDependency()
        {
        }

        public string Load(string key) 
        {
            // Returns null, not an empty string, when the key is missing.
            return PlayerPrefs.GetString(key, null);
        }

        public void Save(string key, string value) 
        {
            // Does not call PlayerPrefs.Save itself; the Update methods below write the same way.
            PlayerPrefs.SetString(key, value);
        }

        public string ServerUrl { get { return XSFHttpConsts.XSF_URL; } }
        public string ServerVersion { get { return string.Empty; } }
        public string AppName { get { return "bbirdsv"; } }
        public IDataStorage DataStorage { get { return this; } }
        public string Platform { get { return "googleplay"; } }
        /// <summary>
        /// These three getters share one value from UIDUtility.GetDeviceID, fetched on first read
        /// and then cached.
        /// </summary>
        public string InfinarioId { get { CheckDeviceId(); return _deviceId;} }
        public string AnalyticId { get { CheckDeviceId(); return _deviceId;} }
        public string DeviceId { get { CheckDeviceId(); return _deviceId;} }
		public string FacebookId { get { CheckFbId(); return _fbId;} }
		public string FacebookToken { get { CheckFbToken(); return _fbToken;} }
        public string XsfSid { get { CheckXsfSid(); return _xsfSid;} }   

        public void UpdateFbId(string newToken) 
        {	
			_fbId = newToken;
			PlayerPrefs.SetString(FbIdKey, _fbId);      
        }  

        public void UpdateFbToken(string newToken) 
        {	
			_fbToken = newToken;
			PlayerPrefs.SetString(FbTokenKey, _fbToken);      
        }      

        public void UpdateXsfSid(string newToken) 
        {	
			_xsfSid = newToken;
			PlayerPrefs.SetString(XsfSidKey, _xsfSid);      
        }    

        private void CheckDeviceId() 
        {
            if(string.IsNullOrEmpty(_deviceId))
            {
                _deviceId = UIDUtility.GetDeviceID();
            }
        }

		private void CheckFbId()
		{
			// A stored empty string keeps this check true, so PlayerPrefs is read again on each
			// access until a non-empty value is present.
			if (string.IsNullOrEmpty(_fbId) && PlayerPrefs.HasKey(FbIdKey))
			{	
            	_fbId = PlayerPrefs.GetString(FbIdKey);
			}
		}

		private void CheckFbToken()
		{
			if (string.IsNullOrEmpty(_fbToken) && PlayerPrefs.HasKey(FbTokenKey))
			{	
            	_fbToken = PlayerPrefs.GetString(FbTokenKey);
			}
		}

        private void CheckXsfSid()
        {
            if (string.IsNullOrEmpty(_xsfSid) && PlayerPrefs.HasKey(XsfSidKey))
            {
                _xsfSid = PlayerPrefs.GetString(XsfSidKey);
            }
        }
    }
}
