/*
 * Ad campaign button data: an App string and the normal button URL.
 */
namespace Assets.UnityCrossPromoPELVINO.Interfaces
{
    public interface UCP_IAdCampaignButton
    {
        string App { get; }
        string UrlButtonNormal { get; }
    }
}
