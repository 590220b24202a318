/*
 * Each download callback reports one of these kinds, from errors and progress to single or batch
 * completion.
 */
namespace Assets.UnityCrossPromoPELVINO.Shared.WebContentHelpers
{
	/// <summary>
    /// Тип события при загрузке контента
    /// </summary>
	public enum DownloadEventTypeEnum
    {
        /// <summary>
        /// Undefined is 0, so an unset event type reads as Undefined.
        /// </summary>
        Undefined, 
        Error,
        SingleContentDownloaded, 
        MultipleContentDownloaded,
        MultipleContentLoadingAtPause,
        OkNeedChildDownloading,
        ProgressChanged,
        AllTheBest
    }
}
