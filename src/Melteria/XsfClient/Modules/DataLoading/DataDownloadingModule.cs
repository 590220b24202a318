/*
 * Downloads the files listed in a DataLoadingModule reply through the shared files-downloading
 * base. Each file's URL is prefixed with the static host given at construction.
 */
using Melteria.XsfClient.Infrastructure.Loaders;
using Melteria.XsfClient.Modules.LevelsSync;

namespace Melteria.XsfClient.Modules.DataLoading
{
    public class DataDownloadingModule : FilesDownloadingModuleBase<DataLoadingRequestModel, DataLoadingResponseModel>
    {
        private readonly string _staticHost;

        public DataDownloadingModule(IXsfModule<DataLoadingRequestModel, DataLoadingResponseModel> linkDownloadingModule, IContentDownloader downloader, string staticHost)
            : base(downloader, linkDownloadingModule)
        {
            _staticHost = staticHost;
        }

        /// <summary>
        /// The host and the base result are joined with one slash. For example, host H and base
        /// result a/b.json give H/a/b.json. Neither side is trimmed, so a host ending in a slash
        /// yields two slashes.
        /// </summary>
        protected override string ProcessUrl(string url)
        {
            return string.Format("{0}/{1}", _staticHost, base.ProcessUrl(url));
        }
    }
}
