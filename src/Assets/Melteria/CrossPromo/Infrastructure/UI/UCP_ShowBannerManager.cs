/*
 * Picks at most one ad campaign banner to show for a given level and placement, and rotates
 * through eligible banners across calls. GetCampaignDescription filters each description's show
 * policy by start level, location and period. It keeps the banners whose local file exists through
 * the client IO and hands that list to GetUnshowedBanner. That method prefers a banner not yet
 * returned by this manager and records each pick in a shared list of shown IDs.
 * UCP_ShowBannerPolicy is the read-only rule object those filters use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.UnityCrossPromoPELVINO.Engine.DebugTools;
using Assets.UnityCrossPromoPELVINO.Infrastructure.WebContent.EntityAdCampaigns;
using Assets.UnityCrossPromoPELVINO.Shared.Helpers;
using Assets.UnityCrossPromoPELVINO.Shared.Interfaces;
using Assets.Melteria.CrossPromo.Shared.Interfaces;

namespace Assets.Melteria.CrossPromo.Infrastructure.UI
{
  public sealed class UCP_ShowBannerManager : UCP_IShowBannerManager
  {
    private readonly UCP_IClientIO _clientIO;

    /// <summary>
    /// IDs returned so far; it grows with each pick and is pruned once every current candidate has
    /// already been shown.
    /// </summary>
    private IList<String> _showedBanners = new List<String>();

    public UCP_ShowBannerManager(UCP_IClientIO clientIo)
    {
      _clientIO = clientIo;
    }

    public UCP_IAdCampaignDescription GetCampaignDescription(List<UCP_IAdCampaignDescription> descriptions,
      UCP_AdCampaignLocationTypeEnum locationType, int levelNumber)
    {
      var policies = descriptions.Select(d => d.ShowBannerPolicy).ToList();
      // A policy matches when the level is at or past ShowBannerSince and a whole number of
      // periods after it: with ShowBannerSince 3 and Period 2, levels 3, 5 and 7 match, while
      // level 4 gives (4-3)%2 = 1 and is dropped.
      policies = policies.Where(policy => levelNumber >= policy.ShowBannerSince).ToList();
      policies = policies.Where(
        policy => policy.Location == locationType && (levelNumber - policy.ShowBannerSince) % policy.Period == 0).ToList();

      var readyToShowBanners = new List<UCP_IAdCampaignDescription>();
      if (policies.Count > 0)
      {
        foreach (var policy in policies)
        {
          // The policy names its banner by BannerId, so the banner is looked up by ID across all
          // descriptions rather than taken from the description the policy came from.
          var bannerToCheckForExisting = descriptions.Find(d => d.ID == policy.BannerId);
          if (CheckCurrentBannerForExisting(bannerToCheckForExisting) == true)
          {
            readyToShowBanners.Add(bannerToCheckForExisting);
          }
        }
      }

      return GetUnshowedBanner(readyToShowBanners);
    }

    private UCP_IAdCampaignDescription GetUnshowedBanner(List<UCP_IAdCampaignDescription> descriptions)
    {
      if (descriptions.Count == 0)
      {
        return null;
      }

      var banner = descriptions.FirstOrDefault(b => _showedBanners.Contains(b.ID) == false);
      if (banner == null)
      {
        // When every candidate was already shown, only the candidates' IDs are removed from the
        // history, so the first candidate is picked again: with candidates A and B both shown, the
        // history loses A and B and A is returned, then B on the next call.
        var showedBannersInCurrentContent = descriptions.Select(b => b.ID).ToList();
        _showedBanners = _showedBanners.Except(showedBannersInCurrentContent).ToList();
        banner = descriptions.FirstOrDefault(b => _showedBanners.Contains(b.ID) == false);
      }

      if (banner == null)
      {
        UCP_TaggedLoger.LogWarning("WARNING: Banner not found");
        return null;
      }

      _showedBanners.Add(banner.ID);
      return banner;
    }

    private bool CheckCurrentBannerForExisting(UCP_IAdCampaignDescription banner)
    {
      var filePath = banner.LocalPathBanner.Replace("file://", string.Empty);
      if (_clientIO.FileExists(filePath) == true)
      {
        return true;
      }

      UCP_TaggedLoger.LogWarning(string.Format(
        "Cannot find banner at path: {0}\nEnsure that ad campaigns was completely downloaded", banner.LocalPathBanner));
      return false;
    }
  }

  public sealed class UCP_ShowBannerPolicy : UCP_IShowBannerPolicy
  {
    public static UCP_ShowBannerPolicy Empty = new UCP_ShowBannerPolicy();

    private UCP_ShowBannerPolicy()
    {
      ShowBannerSince = 0;
      Period = 0;
      Location = UCP_AdCampaignLocationTypeEnum.Undefined;
      Clickable = false;
    }

    public UCP_ShowBannerPolicy(string bannerId, int period, UCP_AdCampaignLocationTypeEnum location, bool clickable,
      int showBannerSince)
    {
      BannerId = bannerId;
      Period = period;
      Location = location;
      Clickable = clickable;
      ShowBannerSince = showBannerSince;
    }

    public string BannerId { get; private set; }

    public int Period { get; private set; }

    public UCP_AdCampaignLocationTypeEnum Location { get; private set; }

    public bool Clickable { get; private set; }

    public int ShowBannerSince { get; private set; }
  }
}
