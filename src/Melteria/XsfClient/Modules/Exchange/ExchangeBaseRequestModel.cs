/*
 * Abstract base for exchange requests, which lets ExchangeModule accept any concrete exchange
 * request type.
 */
using Melteria.XsfClient.Models.Request;
using Melteria.XsfClient.Extensions.JSONObject;

namespace Melteria.XsfClient.Modules.Exchange
{
    public abstract class ExchangeBaseRequestModel : XsfRequestModel
    {
        protected ExchangeBaseRequestModel()
        {
        }
    }
}
