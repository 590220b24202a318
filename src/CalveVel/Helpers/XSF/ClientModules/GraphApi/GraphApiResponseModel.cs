/*
 * Keeps the whole reply as JSON text in Response; no field is extracted, so callers parse it
 * themselves.
 */
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Response;

namespace CalveVel.Helpers.XSF.ClientModules.GraphApi
{
	public class GraphApiResponseModel : ResponseModel
	{
		public GraphApiResponseModel()
		{
		}

		public string Response { get; private set; }
		
		protected override void InitFromJson(JSONObject json)
		{
			Response = json.ToString();
		}
	}
}
