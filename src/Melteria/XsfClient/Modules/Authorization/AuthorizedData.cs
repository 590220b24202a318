/*
 * Holds a saved authorization as a cookie string plus its AuthType, and converts it to and from a
 * two-field JSON object so it can be stored and restored.
 */
using System;
using Melteria.XsfClient.Consts;
using Melteria.XsfClient.Extensions.JSONObject;

namespace Melteria.XsfClient.Modules.Authorization
{
    public class AuthorizedData 
    {
		#region JSON

		private const string COOKIE_KEY = "cookie";
		private const string TYPE_KEY = "type";

		#endregion

		public AuthorizedData() 
        {
			// A default instance starts with AuthType.None and a null cookie until InitFromJson
			// fills it.
			Type = AuthType.None;
		}

        public AuthorizedData(string cookie, AuthType authType){
            Cookie = cookie;
            Type = authType;
        }

        public string Cookie { get; private set; }

        public AuthType Type { get; private set; }

		public JSONObject ToJson() 
        {
			var json = new JSONObject();
            json.AddField (COOKIE_KEY, Cookie);
            json.AddField (TYPE_KEY, Type.ToString());
			return json;
		}

        public void InitFromJson(JSONObject json) 
        {
			// Trim removes double quotes at either end of the serialized value, so a stored
			// "\"abc\"" comes back as abc.
			Cookie = json.GetField (COOKIE_KEY).ToString().Trim(new []{'\"'});
            // Enum.Parse runs with ignoreCase set to true, so "facebook" maps to Facebook. A name
            // that is not in AuthType throws ArgumentException.
            Type = (AuthType) Enum.Parse(typeof (AuthType), json.GetField(TYPE_KEY).ToString().Trim(new []{'\"'}), true);
		}
    }
}
