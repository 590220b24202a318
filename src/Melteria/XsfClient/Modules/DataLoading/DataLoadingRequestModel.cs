/*
 * Wraps a caller's DataRequestModel for the wire. It serializes the model as one field, keyed by
 * the application name.
 */
using Melteria.XsfClient.Models.Request;
using Melteria.XsfClient.Extensions.JSONObject;

namespace Melteria.XsfClient.Modules.DataLoading
{
    public class DataLoadingRequestModel : XsfRequestModel
    {
        private readonly DataRequestModel _model;
        private readonly string _appName;

        public DataLoadingRequestModel(DataRequestModel model, string appName)
        {
            _model = model;
			_appName = appName;
        }

        protected override JSONObject ToJson()
        {
            var json = new JSONObject();
            // With app name game and selection key k, the body is {"game":"k"}.
            json.AddField(_appName, _model.SelectionKey);
            return json;
        }
    }
}
