/*
 * Keeps the whole answer as serialized JSON text in AnswerObject and reads no single field, so
 * callers parse it themselves.
 */
using Melteria.XsfClient.Models.Response;
using Melteria.XsfClient.Extensions.JSONObject;

namespace CalveVel.Helpers.XSF.ClientModules.Versions
{
	public class VersionsResponseModel : XsfAnswerModel
	{
		public string AnswerObject { get; private set; }

		protected override void InitFromJson(JSONObject json)
		{
			AnswerObject = json.ToString();
		}
	}
}
