/*
 * Download states for multiple and single content: downloading, finished, paused, single finished,
 * error, or undefined.
 */
namespace Assets.UnityCrossPromoPELVINO.Infrastructure.WebContent.WebContentInfrastructure
{
    public enum MultipleDownloadStateEnum
    {
        Undefined,
        MultiContentDownloading,
        MultiContentDownloadFinish,
        MultiContentDownloadAtPause,
        SingleContentDownloadFinish,
        ErrorOccured
    }
}
