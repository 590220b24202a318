/*
 * Response type for authorization requests. XsfServer reads its SID after a successful login and
 * saves it through the auth manager.
 */
using Melteria.XsfClient.Models.Response;
using Melteria.XsfClient.Extensions.JSONObject;

namespace Melteria.XsfClient.Modules.Authorization
{
    public class AuthorizationResponseModel : ResponseModel
    {
        public AuthorizationResponseModel()
        {
        }

        public string SID { get; set; }

        protected override void InitFromJson(JSONObject json)
        {
        }
    }
}
