/*
 * Parses a user answer by keeping the "data" field, serialized with ToString, in Data. Nested
 * content is left as JSON text.
 */
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Response;

namespace Calvevel.Xsf.ClientModules.User
{
    public class UserResponseModel : ResponseModel
    {
        public string Data { get; private set; }
        
        protected override void InitFromJson(JSONObject json)
        {
            Data = json["data"].ToString();
        }
    }
}
