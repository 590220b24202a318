/*
 * Decides whether ads may be shown. A no-ads reward purchase or a paying user disables ads
 * outright. Otherwise ads are allowed only after Init, with a current profile and progress, no
 * purchase of the NoAds permanent, and the player's last location level number at least the given
 * level.
 */
using CalveVel.Helpers.Singleton;
using BubbleBirds5.Controller.Permanents;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Model.Permanents;

namespace Controller
{
    public class AdEnableChecker : IAdEnableChecker
    {
        bool _initialized = false;

        public bool SkipShowAdsBanner
        {
            get { return PermanentSingleton<PermanentController>.Instance.IsPurchase(TypeReward.PermanentNoAds) || PermanentSingleton<CalveVel.Controller.ShopManager>.Instance.IsUserPayable; }
        }

        public void Init()
        {
            _initialized = true;
        }

        /// <summary>
        /// With the default of -1, the level condition holds for any level number of -1 or more.
        /// Example: CheckAdEnabled(5) returns false while the last location level is 4 and true
        /// from 5 on.
        /// </summary>
        public bool CheckAdEnabled(int levelNumber = -1)
        {            
            if(SkipShowAdsBanner)
            {
                return false;
            }

            bool pass = false;

            if (_initialized && BubbleBirds5.Controller.ProfileController.Exist)
            {
                var profile = BubbleBirds5.Controller.ProfileController.Instance.Current;

                // This checks PermanentType.NoAds, while SkipShowAdsBanner checks
                // TypeReward.PermanentNoAds.
                pass = profile != null && 
                       !PermanentSingleton<PermanentController>.Instance.IsPurchase(PermanentType.NoAds) && 
                       profile.GetProgress() != null &&
                       !(profile.GetProgress().GetLastLocationLevelProgress(false).LevelNumber < levelNumber);
            }

            return pass;
        }
    }
}
