/*
 * Request model base that nests a subclass's JSON payload under one field named after the
 * application. XsfRequestModel then turns that wrapped object into the posted event parameter.
 */
using Melteria.XsfClient.Extensions.JSONObject;

namespace Melteria.XsfClient.Models.Request
{
    public abstract class AppSpecifiedRequestModel : XsfRequestModel
    {
        private readonly string _appName;

        protected AppSpecifiedRequestModel(string appName)
        {
            _appName = appName;
        }

        protected abstract JSONObject GetJson();

        protected override JSONObject ToJson()
        {
            var jsonRoot = new JSONObject();
            jsonRoot.AddField(_appName, GetJson());
            return jsonRoot;
        }
    }
}
