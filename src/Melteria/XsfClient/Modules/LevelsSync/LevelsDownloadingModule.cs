/*
 * Specializes the two-stage file downloader for levels: the given sync module supplies the update
 * list, and each level's link is used unchanged.
 */
using Melteria.XsfClient.Infrastructure.Loaders;

namespace Melteria.XsfClient.Modules.LevelsSync
{
    public class LevelsDownloadingModule : FilesDownloadingModuleBase<LevelsSyncRequestModel, LevelsSyncResponseModel>
    {
        public LevelsDownloadingModule(
            IXsfModule<LevelsSyncRequestModel, LevelsSyncResponseModel> linkDownloadingModule,
            IContentDownloader downloader)
            : base(downloader, linkDownloadingModule)
        {
        }
    }
}
