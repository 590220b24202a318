using System.Collections.Generic;
using Assets.UnityCrossPromoPELVINO.Shared.Helpers;
using Assets.UnityCrossPromoPELVINO.Shared.Interfaces;

namespace Assets.Melteria.CrossPromo.Shared.Interfaces
{
  /// <summary>
  /// Chooses the campaign whose banner is shown at a place around a level, or null for none.
  /// </summary>
  public interface UCP_IShowBannerManager
  {
    UCP_IAdCampaignDescription GetCampaignDescription(List<UCP_IAdCampaignDescription> descriptions,
      UCP_AdCampaignLocationTypeEnum locationType, int levelNumber);
  }
}
