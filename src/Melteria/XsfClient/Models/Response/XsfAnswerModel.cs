/*
 * Response base that narrows the JSON to its answer field before subclasses read it.
 */
using Melteria.XsfClient.Extensions.JSONObject;

namespace Melteria.XsfClient.Models.Response
{
    public abstract class XsfAnswerModel : ResponseModel
    {
        protected override JSONObject GetJsonAnswer(JSONObject json)
        {
            return base.GetJsonAnswer(json)["answer"];
        }
    }
}
