/*
 * Banner manager: receives campaign descriptions and is asked about banners for a location (Before
 * or After) and a level number. It reports through Changed.
 */
using Assets.UnityCrossPromoPELVINO.Shared.Interfaces;
using System;
using System.Collections.Generic;
using Assets.UnityCrossPromoPELVINO.Shared.Helpers;

namespace Assets.UnityCrossPromoPELVINO.Interfaces
{
    public interface UCP_IWebContentBannerManager
    {
        event EventHandler<UCP_EventArgsGeneric<UCP_IEventIdentifier>> Changed;
        void SetBannersData(List<UCP_IAdCampaignDescription> descriptions);

        /// <summary>
        /// Takes the location together with the level number, so one level can be checked
        /// separately before and after.
        /// </summary>
        void CheckBannersForShowing(UCP_AdCampaignLocationTypeEnum locationType, int levelNumber);
    }
}
