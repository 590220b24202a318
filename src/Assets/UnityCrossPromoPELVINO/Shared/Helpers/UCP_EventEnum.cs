/*
 * Notifications the cross-promo code raises, covering currency, campaigns, downloads, banners,
 * authorization, profile merging and button state.
 */
namespace Assets.UnityCrossPromoPELVINO.Shared.Helpers
{
    public enum UCP_EventEnum
    {
        /// <summary>
        /// Undefined is 0 and stands for an event that was never set.
        /// </summary>
        Undefined,
        CurrencyChanged,
        CampaignsReceived, 
        CpWindowDownloaded,
        AdCampaignsDownloaded,
        AdCampaignButtonsDownloaded,
        BannerRead, 
        AuthorizationStatusChanged,
        ProfileMerged,


        UcpButtonVisibilityStateChanged,
        UcpButtonIconChanged,      
        OpenWebPage  
    }
}
