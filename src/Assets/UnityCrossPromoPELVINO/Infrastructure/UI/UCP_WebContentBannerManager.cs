/*
 * Keeps the current list of ad campaign descriptions. When a level check asks for a banner, it
 * turns the one chosen by the show banner manager into an OpenWebPage event raised through
 * Changed. SetBannersData replaces the list; until it is called the list is empty and no banner
 * can be picked. The event carries the banner's local path and ID in a UCP_EventIdentifier.
 */
using System;
using System.Collections.Generic;
using Assets.UnityCrossPromoPELVINO.Engine.DebugTools;
using Assets.UnityCrossPromoPELVINO.Interfaces;
using Assets.UnityCrossPromoPELVINO.Shared.Helpers;
using Assets.UnityCrossPromoPELVINO.Shared.Interfaces;
using Assets.Melteria.CrossPromo.Shared.Interfaces;
using UnityEngine;

namespace Assets.UnityCrossPromoPELVINO.Infrastructure.UI
{
  public sealed class UCP_WebContentBannerManager : UCP_IWebContentBannerManager
  {
    private List<UCP_IAdCampaignDescription> _descriptions;
    private readonly UCP_IShowBannerManager _bannerManager;

    public UCP_WebContentBannerManager(UCP_IShowBannerManager bannerManager)
    {
      _bannerManager = bannerManager;
      _descriptions = new List<UCP_IAdCampaignDescription>();
    }

    public event EventHandler<UCP_EventArgsGeneric<UCP_IEventIdentifier>> Changed;

    private void OnChanged(UCP_EventArgsGeneric<UCP_IEventIdentifier> e)
    {
      // With no subscribers nothing is raised and the banner is not shown anywhere.
      Changed?.Invoke(this, e);
    }

    public void SetBannersData(List<UCP_IAdCampaignDescription> descriptions)
    {
      UCP_TaggedLoger.Log(string.Format( "Set banners data: {0} banners", descriptions.Count));
      // Stores the given list itself, so later changes the caller makes to it are seen by the next
      // check.
      _descriptions = descriptions;
    }

    public void CheckBannersForShowing(UCP_AdCampaignLocationTypeEnum locationType, int levelNumber)
    {
      UCP_TaggedLoger.Log("Checking available banners for level " + levelNumber + "...");
      var banner = _bannerManager.GetCampaignDescription(_descriptions, locationType, levelNumber);

      if (banner != null)
      {
        ShowBanner(banner);
      }
    }

    private void ShowBanner(UCP_IAdCampaignDescription banner)
    {
      UCP_TaggedLoger.Log(string.Format( "Show banner {0}", banner.ID));
      
      var eventIdentifier = new UCP_EventArgsGeneric<UCP_IEventIdentifier>();
      eventIdentifier.EventType = UCP_EventEnum.OpenWebPage;
      eventIdentifier.SomeObject = new UCP_EventIdentifier(banner.LocalPathBanner, banner.ID);

      OnChanged(eventIdentifier);
    }
  }
}
