/*
 * Holds a push notification provider name and token, and converts them to and from a JSON object
 * with a single key, the provider name, that maps to the token.
 */
using Boomlagoon.JSON;

namespace CalveVel.Notifications
{
	public class PushTokenData
	{
		public const string GOOGLE_TOKEN_KEY = "googleplay";
		public const string IOS_TOKEN_KEY = "ios";


		public PushTokenData()
		{
			ProviderName = string.Empty;
			Token = string.Empty;
		}


		public PushTokenData(string providerName, string token)
		{
			ProviderName = providerName;
			Token = token;
		}


		public string ProviderName { get; private set; }


		public string Token { get; private set; }


		public static PushTokenData Create(string providerName, string token)
		{
			return new PushTokenData(providerName, token);
		}


		public override string ToString()
		{
			string result = string.Format("ProviderName: {0}, Token: {1}", ProviderName, Token);
			return result;
		}


		public void Parse(JSONObject objValue)
		{
			// The googleplay key wins when both keys are present. With neither key, ProviderName
			// and Token keep their earlier values, which are empty for a new instance.
			if (objValue.ContainsKey(GOOGLE_TOKEN_KEY))
			{
				ProviderName = GOOGLE_TOKEN_KEY;
			}
			else if (objValue.ContainsKey(IOS_TOKEN_KEY))
			{
				ProviderName = IOS_TOKEN_KEY;
			}

			if (!string.IsNullOrEmpty(ProviderName))
			{
				Token = objValue.GetString(ProviderName);
			}
		}


		public static PushTokenData Create(JSONObject objValue)
		{
			PushTokenData result = new PushTokenData();
			result.Parse(objValue);
			return result;
		}


		public JSONObject GetData()
		{
			JSONObject result = new JSONObject();
			// Writes the same single provider-keyed entry that Parse reads back.
			result.Add(ProviderName, Token);
			return result;
		}
	}
}
