/*
 * Banner display policy: banner ID, location type, integer period and since-value, and a clickable
 * flag.
 */
using Assets.UnityCrossPromoPELVINO.Shared.Helpers;

namespace Assets.UnityCrossPromoPELVINO.Infrastructure.WebContent.EntityAdCampaigns
{
    public interface UCP_IShowBannerPolicy
    {
        string BannerId { get; }
        UCP_AdCampaignLocationTypeEnum Location { get; }
        int Period { get; }
        int ShowBannerSince { get; }
        bool Clickable { get; }
    }
}
