/*
 * Turns downloaded results into ContentPathData entries for a WebContentEnum kind. StoreContent
 * handles one UCP_Response for a campaign number; StoreMultipleContent handles a batch and also
 * returns local paths through an out list.
 */
using Assets.UnityCrossPromoPELVINO.Infrastructure.WebContent.WebContentInfrastructure;
using Assets.UnityCrossPromoPELVINO.Shared.WebContentHelpers;
using System.Collections.Generic;

namespace Assets.UnityCrossPromoPELVINO.Interfaces
{
	public interface UCP_IFileManager
	{
		List<ContentPathData> StoreContent(WebContentEnum contentType, UCP_Response response, int campaignNumber);
		List<ContentPathData> StoreMultipleContent(WebContentEnum activeContentType, UCP_DownloadEventArgsGeneric<object> downloadEventArgs, out List<string> localPathes);
	}
}
