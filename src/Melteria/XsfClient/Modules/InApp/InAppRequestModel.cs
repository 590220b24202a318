/*
 * Supplies the app-specific part of an in-app product query, a JSON object whose "store" field
 * carries the platform string passed in; the base class takes the app name.
 */
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Request;

namespace Melteria.XsfClient.Modules.InApp
{
    public class InAppRequestModel : AppSpecifiedRequestModel
    {
        private readonly string _platform;
        
        public InAppRequestModel(string appName, string platform) : base(appName)
        {
            _platform = platform;
        }

        protected override JSONObject GetJson()
        {
            var json = new JSONObject();
            json.AddField("store", _platform);
            return json;
        }
    }
}
