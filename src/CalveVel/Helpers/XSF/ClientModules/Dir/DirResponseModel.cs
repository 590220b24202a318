/*
 * Keeps the whole JSON response as text in Response and leaves parsing to the caller.
 */
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Response;

namespace CalveVel.Helpers.XSF.ClientModules.Dir
{
    public class DirResponseModel : ResponseModel
    {
        public DirResponseModel()
        {
        }

        public string Response { get; private set; }

        protected override void InitFromJson(JSONObject json)
        {
            Response = json.ToString();
        }
    }
}
