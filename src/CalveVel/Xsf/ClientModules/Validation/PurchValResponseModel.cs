/*
 * Reads the purchase validation answer and takes "transaction_id" into TransactionId.
 */
using Melteria.XsfClient.Models.Response;
using Melteria.XsfClient.Extensions.JSONObject;

namespace Calvevel.Xsf.ClientModules.Validation
{
    public class PurchValResponseModel : XsfAnswerModel
    {
        public string TransactionId { get; private set; }

        protected override void InitFromJson(JSONObject json)
        {
            // Uses the field's str value rather than ToString, unlike the other answer models
            // here.
            TransactionId = json["transaction_id"].str;
        }
    }
}
