/*
 * Reward-ads condition that is active only while the rewards controller reports no ad reward shown
 * yet.
 */
using BubbleBirds5.RewardAds.Controller;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.RewardAds.Model
{
    public class FirstLaunchAdsReward : IRewardAdsCondition
    {
        bool IRewardAdsCondition.IsActiveCondition
        {
            get { return !PermanentSingleton<RewardsAdsController>.Instance.IsAlreadyShowAdsReward; }
        }
    }
}
