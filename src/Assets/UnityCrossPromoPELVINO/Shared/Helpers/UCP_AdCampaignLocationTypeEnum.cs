/*
 * Where a campaign banner is placed, before or after; each value has an Info string, and Undefined
 * is the 0 default.
 */
using Assets.UnityCrossPromoPELVINO.Shared.Common;
namespace Assets.UnityCrossPromoPELVINO.Shared.Helpers
{
    public enum UCP_AdCampaignLocationTypeEnum
    {
        Undefined,

        [Info("before")]
        Before,
        
        [Info("after")]
        After
    }
}
