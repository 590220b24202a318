/*
 * Request that asks for application updates for one platform. After the base class wraps it, the
 * JSON is the app name holding an application_updates field set to the platform name.
 */
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Request;

namespace Melteria.XsfClient.Modules.AppVersion
{
    public class AppVersionRequestModel : AppSpecifiedRequestModel
    {
        private readonly string _platformName;

        public AppVersionRequestModel(string appName, string platformName) : base(appName)
        {
            _platformName = platformName;
        }

        protected override JSONObject GetJson()
        {
            var json = new JSONObject();
            json.AddField("application_updates", _platformName);
            return json;
        }
    }
}
