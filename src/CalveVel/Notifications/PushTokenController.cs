/*
 * Makes sure the device push token is stored in the server-side profile under "push_tokens".
 * Initialize keeps a completion callback. For anonymous users without an auth cookie, it fetches
 * the cookie first and then continues. CheckPushtoken invokes the callback and requests the stored
 * token list. OnGetPushTokenCallback parses that reply with HttpResultParseData and writes the
 * current token when no token is stored or the current one is missing. The static fields carry
 * state between these asynchronous callbacks.
 */
using BubbleBirds5.Controller;
using Boomlagoon.JSON;
using System;
using System.Collections.Generic;
using System.Linq;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;
using CalveVel.Users;

namespace CalveVel.Notifications {
	public static class PushTokenController {
		private const string PUSH_TOKENS_KEY = "push_tokens";
		/// <summary>
		/// Set in Initialize and read by the auth-cookie callback.
		/// </summary>
		private static bool _useAnonim = false;
		/// <summary>
		/// Off by default. Every log call below checks it.
		/// </summary>
		private static bool _enablelog;

		private static Action _initComplete;

		public static void Initialize(Action initComplete) {
			// Kept in a static field and invoked on every CheckPushtoken, including from
			// IniitializeFB.
			_initComplete = initComplete;
			if (PermanentSingleton<ProfileController>.Instance.Current.User.Type == UserType.Anonymus) {
				// Anonymous profiles need an auth cookie before profile calls. If the cookie
				// already exists, the check runs at once.
				if (!PermanentSingleton<XSFProfileManager>.Instance.IsAnonimusCookieExist) {
					PermanentSingleton<XSFProfileManager>.Instance.GetAuthCookie(OnGetAuthCookieCallback);
				}
				else {
					CheckPushtoken(true);
				}
				_useAnonim = true;
			}
			else {
				_useAnonim = false;
				CheckPushtoken(false);
			}
			if (_enablelog) {
				UnityEngine.Debug.LogFormat("[PushTokenController] Initialize - OK, deviceID: {0}", UIDUtility.GetDeviceID());
			}
		}

		/// <summary>
		/// Re-checks as a non-anonymous user. It reuses the last stored completion callback and
		/// leaves _useAnonim unchanged.
		/// </summary>
		public static void IniitializeFB() {
			CheckPushtoken(false);
		}

		private static void CheckPushtoken(bool isAnonim) {
			// Called before the profile request is sent, so completion does not wait for the token
			// sync.
			if (_initComplete != null)
				_initComplete();
			PermanentSingleton<XSFProfileManager>.Instance.GetProfileValue(new List<string> { PUSH_TOKENS_KEY }, OnGetPushTokenCallback, null);
			if (_enablelog) {
				UnityEngine.Debug.LogFormat("[PushTokenController] CheckPushtoken - OK, anonim: {0}, deviceID: {1}", isAnonim, UIDUtility.GetDeviceID());
			}
		}

		public static void GetPushToken() {

		}

		/// <summary>
		/// With addValue set, one token object is appended to the server list. With the default
		/// false, the whole key is replaced by a JSON array holding only the current token. Nothing
		/// is sent when TokenData is null.
		/// </summary>
		private static void AddPushToken(bool isAnonim, bool addValue = false) {
			PushTokenData pushData = PermanentSingleton<NotificationManager>.Instance.TokenData;
			if (pushData != null) {
				JSONArray allTokensData = new JSONArray();
				JSONObject tokenData = pushData.GetData();
				allTokensData.Add(new JSONValue(tokenData));
				if (_enablelog) {
					UnityEngine.Debug.LogFormat("[PushTokenController] ProfileLoadedCallback - OK, token:{0}, deviceID: {1}", pushData, UIDUtility.GetDeviceID());
				}
				if (addValue) {
					PermanentSingleton<XSFProfileManager>.Instance.AddProfileValueToList(new Dictionary<string, object>() { { PUSH_TOKENS_KEY, tokenData.ToString() } }, OnSendPushTokenToServer, null);
				}
				else {
					PermanentSingleton<XSFProfileManager>.Instance.SetProfileValue(new Dictionary<string, object>() { { PUSH_TOKENS_KEY, allTokensData.ToString() } }, OnSendPushTokenToServer, null);
				}
			}
		}

		static void OnSendPushTokenToServer(HttpResult result) {
			if (_enablelog) {
				UnityEngine.Debug.LogFormat("[PushTokenController] OnSendPushTokenToServer - OK, result:{0}, deviceID: {1}", result.ResponseString, UIDUtility.GetDeviceID());
			}
		}

		static void OnGetPushTokenCallback(HttpResult result) {
			HttpResultParseData data = HttpResultParseData.Create(result.ResponseString);
			PushTokenData currentTokenData = PermanentSingleton<NotificationManager>.Instance.TokenData;
			// A write happens when nothing usable was parsed or when no parsed token equals the
			// current one.
			if (!data.IsAnyTokenExist || !data.CheckExistingToken(currentTokenData)) {
				AddPushToken(_useAnonim);
			}
			if (_enablelog) {
				UnityEngine.Debug.LogFormat("[PushTokenController] OnGetPushTokenCallback - OK, result:{0}, msg: {1}", result.ResponseString, data.Msg);
			}
		}

		static void OnGetAuthCookieCallback(HttpResult result) {
			CheckPushtoken(_useAnonim);
			if (_enablelog) {
				UnityEngine.Debug.LogFormat("[PushTokenController] OnGetAuthCookieCallback - OK, responseState:{0}, ResponseString:{1}", result.ResponseState, result.ResponseString);
			}
		}
	}

	/// <summary>
	/// Parses the profile reply. It reads "msg" and, only when that is "ok", takes the first
	/// "op_list" entry that has a "result" array and builds the token list from it. Parse errors
	/// are logged and leave the list as far as it got.
	/// </summary>
	internal class HttpResultParseData {
		private const string MSG_KEY = "msg";
		private const string OPERATION_LIST_KEY = "op_list";
		private const string RESULT_KEY = "result";
		private const string KEY_TEXT = "key";
		private string _msg;
		private JSONArray _operationList;
		private JSONArray _responseArray;
		private List<PushTokenData> _pushTokenList = new List<PushTokenData>();
		private bool _enablelog;

		public string Msg {
			get {
				return _msg;
			}
		}

		public bool IsAnyTokenExist {
			get {
				return _pushTokenList.Count > 0;
			}
		}

		public void Parse(string result) {
			JSONObject response = JSONObject.Parse(result);
			// If the response is null or has no msg, _msg stays null and parsing stops.
			// IsAnyTokenExist is then false, so the caller writes the token.
			if (response != null && response.ContainsKey(MSG_KEY))
				_msg = response.GetString(MSG_KEY);
			if (_msg == "ok") {
				try {
					_operationList = response.GetArray(OPERATION_LIST_KEY);
				}
				catch (System.Exception) {
					UnityEngine.Debug.LogErrorFormat("[HttpResultParseData] error when trying to parse op_list. Need to check data");
				}
				if (_operationList != null) {
					try {
						// Stops at the first operation that has a result array.
						foreach (JSONValue value in _operationList) {
							_responseArray = value.Obj.GetArray(RESULT_KEY);
							if (_responseArray != null)
								break;
						}
						if (_enablelog)
							UnityEngine.Debug.LogFormat("[HttpResultParseData] _responseArray: {0}", _responseArray);
					}
					catch (System.Exception) {
						UnityEngine.Debug.LogErrorFormat("[HttpResultParseData] error when trying to parse op_listArray. Need to check data: _operationList:{0}", _operationList);
					}
					if (_responseArray != null) {
						foreach (JSONValue value in _responseArray) {
							JSONObject jsonObject = value.Obj;
							// Entries for which PushTokenData.Create returns null are left out of
							// the list.
							PushTokenData token = PushTokenData.Create(jsonObject);
							if (token != null) {
								_pushTokenList.Add(token);
							}
							if (_enablelog) {
								UnityEngine.Debug.LogFormat("[HttpResultParseData] Parse pushToken: {0}", token);
							}
						}
						if (_enablelog) {
							UnityEngine.Debug.LogFormat("[HttpResultParseData] was taked {0} pushTokens, responseArrayCount: {1}, _responseArray:{2}", _pushTokenList.Count, _responseArray.Length, _responseArray);
						}
					}
				}
			}
		}

		public bool CheckExistingToken(PushTokenData tokenData) {
			return _pushTokenList.Any(token => token.Equals(tokenData));
		}

		public static HttpResultParseData Create(string htttpResult) {
			HttpResultParseData data = new HttpResultParseData();
			data.Parse(htttpResult);
			return data;
		}
	}
}
