namespace Assets.UnityCrossPromoPELVINO.Shared.Helpers
{
	/// <summary>
    /// Тип запроса на сервер. Предназначен для логгирования.
    /// </summary>
	public enum RequestTypeEnum
    {
        /// <summary>
        /// Tags log output only; MegreProfile is named as it stands.
        /// </summary>
        Undefined,
        Authorization,
        GetAdCampaigns,
        GetCurrency,
        SynchronizeCurrency,
        MegreProfile,
        LevelCompleted,
        ReadBanner
    }
}
