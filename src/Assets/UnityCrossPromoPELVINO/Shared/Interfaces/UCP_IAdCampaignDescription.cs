/*
 * One ad campaign: id, banner URL and show policy, plus settable ShowBannerPolicy and
 * LocalPathBanner, unlike ID and UrlBanner.
 */
using Assets.UnityCrossPromoPELVINO.Infrastructure.WebContent.EntityAdCampaigns;

namespace Assets.UnityCrossPromoPELVINO.Shared.Interfaces
{
    public interface UCP_IAdCampaignDescription
    {
        string ID { get; } 
        UCP_IShowBannerPolicy ShowBannerPolicy { get; set; }
        string UrlBanner { get; }
        string LocalPathBanner { get; set; }
    }
}
