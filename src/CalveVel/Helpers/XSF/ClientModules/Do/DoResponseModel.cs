/*
 * Keeps the whole reply as JSON text in Answer; none of its fields are parsed here.
 */
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Response;

namespace CalveVel.Helpers.XSF.ClientModules.Do
{
	public class DoResponseModel : XsfAnswerModel
	{
		public DoResponseModel()
		{
		}

		public string Answer { get; private set; }

		protected override void InitFromJson(JSONObject json)
		{
			Answer = json.ToString();
		}
	}
}
