/*
 * Content access contract: Initialize takes a version bundle provider and a bool callback. The
 * Check methods answer with a bool by file, location or pack id, and the Get methods request
 * content by the same three keys.
 */
using System;
using CalveVel.Download.ContentReceiver;

namespace CalveVel.Download.Model
{
    public interface IContentController
    {
        void Initialize(Action<bool> initCallback, IContentVersionBundleProvider versionBundleProvider);
        bool CheckContentByFile(string fileName);
        bool CheckContentByLocation(int locationId);
        bool CheckContentByPackId(int packId);
        /// <summary>
        /// requestObject and forceDownload are optional, and the callback receives an
        /// IContentProcessResult and an object.
        /// </summary>
        void GetContentByFilename(string fileName, Action<IContentProcessResult, object> loadedCallback,
                                  object requestObject = null,
                                  bool forceDownload = false);
        void GetContentByLocation(int locationId, Action<IContentProcessResult, object> loadedCallback,
                                  object requestObject = null,
                                  bool forceDownload = false);
        void GetContentByPackId(int packId, Action<IContentProcessResult, object> loadedCallback,
                                object requestObject = null,
                                bool forceDownload = false);
    }
}
