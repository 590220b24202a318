using BubbleBirds5.Controller;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.RewardAds.Model
{
    public class LoseLastLevelAdsReward : IRewardAdsCondition
    {
        bool IRewardAdsCondition.IsActiveCondition
        {
            get
            {
                // The comparison is strict: 3 attempts do not qualify, 4 do.
                return PermanentSingleton<ProfileController>.Instance.Current
                           .GetProgress().GetLastLocationLevelProgress().Attemps >
                       3; // show if player lost more than 3 times in last level of the game.
            }
        }
    }
}
