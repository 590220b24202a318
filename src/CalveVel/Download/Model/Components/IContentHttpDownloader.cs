/*
 * Contract for one HTTP file download to a local path. It reports float progress and a final
 * DownloadStatusEnum with an object payload, and both callbacks default to null.
 */
using System;

namespace CalveVel.Download.Model.Components
{
    public enum DownloadStatusEnum
    {
        Init, Run, Pause, Abort, Complete, Error, Stop
    }

    public interface IContentHttpDownloader
    {
        void LoadFile(string url, string localUrl, Action<float> progressCallback = null, 
            Action<DownloadStatusEnum, object> completeCallback = null);
        void Pause();
        void Resume();
        void Abort();
    }
}
