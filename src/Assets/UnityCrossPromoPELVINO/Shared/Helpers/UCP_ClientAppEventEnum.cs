/*
 * Client actions the cross-promo code can be asked to perform, grouped as level, campaign, login,
 * currency and content requests.
 */
namespace Assets.UnityCrossPromoPELVINO.Shared.Helpers
{
    public enum UCP_ClientAppEventEnum
    {
        /// <summary>
        /// Client_Unknown is 0, so it is the value of any unassigned field.
        /// </summary>
        Client_Unknown,

        Client_DoLevelCompleted,
        Client_DoLevelStarted,

        Client_DoReadCampaign,

        Client_DoLogin,
        Client_DoLogout,
                               
        Client_DoGetCurrency,
        Client_DoModifyCurrency,

        Client_DoSynchronizeCurrency,
        Client_DoSynchronizeCurrencyInProgress,

        Client_DoGetAdCampaigns,
        Client_DoGetWebContent
    }
}
