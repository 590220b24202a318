/*
 * Exchange request that asks for a check. It needs no caller input and always serializes to
 * {"begging":"check"}.
 */
using Melteria.XsfClient.Models.Request;
using Melteria.XsfClient.Extensions.JSONObject;

namespace Melteria.XsfClient.Modules.Exchange
{
    public class ExchangeCheckRequestModel : ExchangeBaseRequestModel
    {
        public ExchangeCheckRequestModel() { }

        protected override JSONObject ToJson()
        {
            var json = new JSONObject();
            json.AddField("begging", "check");
            return json;
        }
    }
}
