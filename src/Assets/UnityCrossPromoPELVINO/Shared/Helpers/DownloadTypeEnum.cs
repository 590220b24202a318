namespace Assets.UnityCrossPromoPELVINO.Shared.Helpers
{
	/// <summary>
    /// Тип загрузки контента. Предназначен для логгирования.
    /// </summary>
	public enum DownloadTypeEnum
    {
        /// <summary>
        /// Only tags log output; it does not change how content loads.
        /// </summary>
        Undefined,
        CrossPromoWindow,
        AdCampaigns,
        AdButtons
    }
}
