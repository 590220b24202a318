/*
 * Holds the key names "token", "uid" and "cookie" as constants, so every caller uses one spelling.
 */
using Melteria.XsfClient.Models.Request;
using Melteria.XsfClient.Extensions.JSONObject;

namespace CalveVel.Helpers.XSF.ClientModules
{
    public class XsfAuthRequestConsts
    {
        public const string TOKEN_KEY = "token";
        public const string UID_KEY = "uid";
        public const string COOKIE_KEY = "cookie";
    }
}
