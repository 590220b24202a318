/*
 * Turns the items reply into a list of Operations, one for each op_list entry. Each entry gives
 * the operation type, key, value, result, status and optional message.
 */
using System;
using System.Collections.Generic;
using Melteria.XsfClient.Consts;
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Response;
using Melteria.XsfClient.Modules.Profile;

namespace Melteria.XsfClient.Modules.ProfileItem
{
    /// <summary>
    /// One Operation for each entry of the reply's op_list, in the order sent.
    /// </summary>
    public class ProfileItemResponseModel : ResponseModel
    {
        public IList<Operation> Operations { get; private set; }

        protected override void InitFromJson(JSONObject json)
        {
            Operations = new List<Operation>();
            var opList = json[CommonStrings.XSF_OP_LIST_KEY];
            for (var i = 0; i < opList.Count; i++)
            {
                // The op name is matched to OperationType without regard to case, after the
                // leading $ is stripped.
                var op = opList[i];
                // "$set" names OperationType.Set.
                var type = (OperationType) Enum.Parse(typeof(OperationType), op["op"].str.TrimStart('$'), true);
                // The status stays 0 when the entry has no status field.
                var status = 0;
                op.GetField(ref status, "status");
                // The msg field is optional and becomes null when it is absent.
                var message = op["msg"] != null ? op["msg"].str : null;
                Operations.Add(new Operation(type, op["key"].str, op["val"], op["result"], status, message));
            }
        }
    }
}
