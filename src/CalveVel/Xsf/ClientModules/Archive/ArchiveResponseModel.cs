/*
 * Stores the reply's download_path string as RelativePath; nothing else in the reply is kept.
 */
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Response;

namespace Calvevel.Xsf.ClientModules.Archive
{
	public class ArchiveResponseModel : ResponseModel
	{
		public ArchiveResponseModel()
		{
		}

		public string RelativePath { get; private set; }
		
		protected override void InitFromJson(JSONObject json)
		{
			RelativePath = json["download_path"].str;
		}
	}
}
