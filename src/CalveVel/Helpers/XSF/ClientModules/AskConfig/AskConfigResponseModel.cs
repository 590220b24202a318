/*
 * Keeps the entire reply as JSON text in Response; no field is read out of it, so callers parse it
 * themselves.
 */
using System;
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Response;

namespace CalveVel.Helpers.XSF.ClientModules.AskConfig
{
	public class AskConfigResponseModel : XsfAnswerModel
	{
		public AskConfigResponseModel()
		{
		}

		public String Response { get; private set; }

		protected override void InitFromJson(JSONObject json)
		{
			Response = json.ToString();
		}
	}
}
