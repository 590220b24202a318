/*
 * Reads rc from the reply and copies the message string into Token only when rc is 0; otherwise
 * Token stays null.
 */
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Response;

namespace CalveVel.Helpers.XSF.ClientModules.CheckToken
{
	public class CheckTokenResponseModel : ResponseModel
	{
		public string Token { get; private set; }
	
		protected override void InitFromJson(JSONObject json)
		{
			long rc = json["rc"].i;
			if (rc == 0)
			{
				Token = json["message"].str;
			}
		}
	}
}
