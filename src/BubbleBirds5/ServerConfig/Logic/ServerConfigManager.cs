/*
 * Keeps server-provided configuration as string key/value pairs and answers typed lookups from
 * them. The constructor loads pairs that an earlier run cached in ObscuredPrefs. UpdateFromServer
 * asks the debug config to fetch from the server. On success with at least one key, the result is
 * written back to the cache together with a sync timestamp. Fetched values go only to the cache,
 * while lookups on this instance keep using the pairs loaded at construction.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using System;
using Melteria.DebugConfig;
using System.Collections.Generic;
using Boomlagoon.JSON;

namespace BubbleBirds5.ServerConfig.Logic
{
    /// <summary>
    /// server manager config
    /// </summary>
	public class ServerConfigManager : IServerConfigManager
    {
		public const string KEY_DATE_LAST_SYNCH = "DateLastSynchConfig";
		public const string KEY_SERVER_CONFIG = "serverConfigs";
        public const string KEY = "key";
        public const string VALUE = "value";
        
		private IDebugConfigImp _debugConfig;

		private string _server = string.Empty;
        private string _deviceId = string.Empty;

		private Dictionary<string, string> _localConfigs = new Dictionary<string, string>();

		public ServerConfigManager(string server, string deviceId)
		{
            _server = server;
            _deviceId = deviceId;

			_debugConfig = new DebugConfigImpl();
			_debugConfig.Initialize(Consts.DefaultPath);

			LoadFromCache();
		}

		/// <summary>
		/// custom param
		/// </summary>
		public string DateLastSynch
		{
			// Empty until a refresh has been saved. The value is DateTime.Now formatted with the
			// current culture.
			get { return ObscuredPrefs.GetString(KEY_DATE_LAST_SYNCH, string.Empty); }
			set { ObscuredPrefs.SetString(KEY_DATE_LAST_SYNCH, value); }
		}

        public bool IsExistParams { get { return _localConfigs.Count > 0; } }

		/// <summary>
		/// Get config by key
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
        public string GetString(string key)
        {
            // A missing key gives null, while a cached entry without a value gives an empty
            // string.
            if (Contain(key))
            {
                return _localConfigs[key];
            }

            return null;
        }

		/// <summary>
		/// Get config by key
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
        public int GetInt(string key)
        {
            if (Contain(key))
            {
                var stringVal = _localConfigs[key];

                var outValue = 0;

                // A missing key and unparsable text both give 0, so "12" returns 12 but "abc" or
                // "1.5" returns 0.
                if (int.TryParse(stringVal, out outValue))
                {
                    return outValue;
                }
            }

            return 0;
        }

		/// <summary>
		/// Get config by key
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
        public bool GetBool(string key)
        {
            if (Contain(key))
            {
                var stringVal = _localConfigs[key];

                var outValue = false;

                // bool.TryParse accepts only true or false, in any letter case, so "1" or "yes"
                // returns false.
                if (bool.TryParse(stringVal, out outValue))
                {
                    return outValue;
                }
            }

            return false;
        }

		/// <summary>
		/// Get config by key
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
        public float GetFloat(string key)
        {
            if (Contain(key))
            {
                var stringVal = _localConfigs[key];

                float outValue = 0f;

                // Parsed with the current culture's number format. A missing or unparsable value
                // gives 0.
                if (float.TryParse(stringVal, out outValue))
                {
                    return outValue;
                }
            }

            return 0;
        }

		/// <summary>
		/// Check for a exist key
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
        public bool Contain(string key)
        {
            return _localConfigs.ContainsKey(key);
        }

		/// <summary>
		/// Update config from server
		/// </summary>
        public void UpdateFromServer()
        {
			_debugConfig.Update(_server, _deviceId, OnUpdateConfigComplete);
        }

		private void OnUpdateConfigComplete(bool val)
		{
			var isEmptyConfig = true;
			var keys = _debugConfig.Keys;
			// The loop only tests whether Keys yields at least one entry.
			foreach (string key in keys)
			{
				isEmptyConfig = false;
				break;
			}

			// Both a successful update and a non-empty key set are required, so a failed or empty
			// response leaves the cache untouched.
			if (val && !isEmptyConfig)
			{
				RefreshLocalConfig();
			}
			else
			{
				Debug.Log("Server config don`t update !!!");
			}
		}

        private void RefreshLocalConfig()
        {
			var configs = new Dictionary<string, string>();			
			var log = string.Empty;
			var keys = _debugConfig.Keys;

			foreach (string key in keys)
			{
				configs[key] = _debugConfig[key].ToString();
				log += string.Format("({0}:{1})", key, configs[key]);
			}

			// The cache is replaced as a whole, so keys missing from this response are dropped
			// from it.
			SaveToCache(configs);

			Debug.LogFormat("RefreshLocalConfig: {0}", log);
        }

		private void LoadFromCache()
		{
			var cachedData = ObscuredPrefs.GetString(KEY_SERVER_CONFIG, string.Empty);
			if (!string.IsNullOrEmpty(cachedData))
			{
				// The cache is a JSON array of objects with key and value fields, as SaveToCache
				// writes it.
				var jsonArray = JSONArray.Parse(cachedData);

				foreach (var jsonItem in jsonArray)
				{
                    var key = string.Empty;
                    var val = string.Empty;

                    if (jsonItem.Obj.ContainsKey(KEY))
                    {
                        key = jsonItem.Obj.GetString(KEY);
                    }

                    if (jsonItem.Obj.ContainsKey(VALUE))
                    {
                        val = jsonItem.Obj.GetString(VALUE);
                    }

					// Entries without a key are skipped, and a repeated key keeps its last value.
					if (!string.IsNullOrEmpty(key))
					{
						_localConfigs[key] = val;
					}
				}
			}
		}

		private void SaveToCache(Dictionary<string, string> configs)
		{
			var jsonArray = new JSONArray();
			foreach (var configPair in configs)
			{
				var jsonObj = new JSONObject();
				jsonObj.Add(KEY, configPair.Key);
				jsonObj.Add(VALUE, configPair.Value);
				jsonArray.Add(jsonObj);
			}

			ObscuredPrefs.SetString(KEY_SERVER_CONFIG, jsonArray.ToString());

			DateLastSynch = DateTime.Now.ToString();
		}
    }
}
