using Assets.UnityCrossPromoPELVINO.Shared.Interfaces;

namespace Assets.UnityCrossPromoPELVINO.Infrastructure.WebContent.EntityAdCampaigns
{
    /// <summary>
    /// One ad campaign from the server's campaign list; LocalPathBanner is set once its banner is stored.
    /// </summary>
    public class UCP_AdCampaignDescription : UCP_IAdCampaignDescription
    {
        public UCP_AdCampaignDescription(string id, string urlBanner, UCP_IShowBannerPolicy showBannerPolicy)
        {
            ID = id;
            UrlBanner = urlBanner;
            ShowBannerPolicy = showBannerPolicy;
        }

        public string ID { get; private set; }
        public UCP_IShowBannerPolicy ShowBannerPolicy { get; set; }
        public string UrlBanner { get; private set; }
        public string LocalPathBanner { get; set; }
    }
}
