/*
 * Generic parser that creates a new model of the requested type, stores the raw text and fills the
 * model from the JSON. The response headers are not used.
 */
using System.Collections.Generic;
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Response;

namespace Melteria.XsfClient.Models.Parsers
{
    public class JsonResponseParser<TResponseModel> : IResponseParser<TResponseModel> where TResponseModel : ResponseModel, new()
    {
        public TResponseModel Parse(string raw, JSONObject json, IDictionary<string, string> responseHeaders)
        {
            var model = new TResponseModel();
            model.InitText(raw);
            model.FromJson(json);
            return model;
        }
    }
}
