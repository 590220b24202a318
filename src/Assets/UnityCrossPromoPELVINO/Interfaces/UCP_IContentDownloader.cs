using System.Collections.Generic;
using Assets.UnityCrossPromoPELVINO.Shared.WebContentHelpers;

namespace Assets.UnityCrossPromoPELVINO.Interfaces
{
    /// <summary>
    /// Downloads content from urls and reports when it is done.
    /// </summary>
    public interface UCP_IContentDownloader : UCP_IDownloadCompleted
    {
        /// <summary>
        /// Download with descriptors to store strategy
        /// </summary>
        void Download(string uri, UnityResourceEnum resourceType = UnityResourceEnum.Undefined,
          bool keepInMemory = false);
        /// <summary>
        /// keepInMemory writes the results to MemoryStorage.
        /// </summary>
        void Download(List<string> uris, bool keepInMemory = false);
        /// <summary>
        /// Pause and Continue suspend and resume the download.
        /// </summary>
        void Pause();
        void Continue();
        UCP_IContentMemoryStorage MemoryStorage { set; }
    }

    /// <summary>
    /// Represents class for writing from content downloaders (cache as well)
    /// </summary>
    public interface UCP_IContentMemoryStorage
    {
        /// <summary>
        /// Writes stored object by key as descriptor to storage
        /// </summary>
        void WriteToStorage(object descriptor, object storeObject);
    }
}
