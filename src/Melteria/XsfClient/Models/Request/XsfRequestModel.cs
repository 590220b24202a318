/*
 * Sends the subclass's JSON as a single post parameter named event. ToString returns the same JSON
 * text, and each call builds it again through ToJson.
 */
using System.Collections.Generic;
using Melteria.XsfClient.Extensions.JSONObject;

namespace Melteria.XsfClient.Models.Request
{
    public abstract class XsfRequestModel : RequestModel
    {
        public override IDictionary<string, string> GetPostParameters()
        {
            var result = new Dictionary<string, string>
            {
                { "event", ToJson().ToString() }
            };
            return result;
        }

        public override string ToString()
        {
            return ToJson().ToString();
        }

        protected abstract JSONObject ToJson();
    }
}
