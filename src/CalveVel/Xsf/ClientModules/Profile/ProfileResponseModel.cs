/*
 * Keeps the whole reply as JSON text in AnswerJson; none of its fields are parsed here.
 */
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Response;

namespace Calvevel.Xsf.ClientModules.Profile
{
	public class ProfileResponseModel : ResponseModel
	{
		public ProfileResponseModel()
		{
		}

		public string AnswerJson { get; private set; }
		
		protected override void InitFromJson(JSONObject json)
		{
			AnswerJson = json.ToString();
		}
	}
}
