/*
 * Takes Link from the string at data.link in the reply; no other field of the reply is read.
 */
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Response;

namespace CalveVel.Helpers.XSF.ClientModules.FileLink
{
	public class FileLinkResponseModel : ResponseModel
	{
		public FileLinkResponseModel()
		{
		}

		public string Link { get; private set; }
		
		protected override void InitFromJson(JSONObject json)
		{
			Link = json ["data"] ["link"].str;
		}
	}
}
