/*
 * Internal loader contract that downloads one WebContentEnum kind through a path builder and
 * clears a kind. It also extends UCP_IDownloadCompleted.
 */
using Assets.UnityCrossPromoPELVINO.Shared.WebContentHelpers;

namespace Assets.UnityCrossPromoPELVINO.Interfaces
{
    internal interface UCP_IWebContentLoader : UCP_IDownloadCompleted
    {
        void DownloadContent(UCP_IFolderAndPathStructureBuilder pathBuilder, WebContentEnum contentType);
        void Clear(WebContentEnum contentType);
    }  
}
