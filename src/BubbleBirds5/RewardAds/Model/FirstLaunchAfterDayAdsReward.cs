/*
 * Reward-ads condition that becomes active once an ad reward has been shown and the timer
 * controller returns no TimeRemaingForSecondReward timer item.
 */
using BubbleBirds5.RewardAds.Controller;
using BubbleBirds5.TimerItems.Logic;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.RewardAds.Model
{
    public class FirstLaunchAfterDayAdsReward : IRewardAdsCondition
    {
        bool IRewardAdsCondition.IsActiveCondition
        {
            get
            {
                var timerController = PermanentSingleton<TimerItemsController>.Instance;
                var timer = timerController.GetTimerItem("TimeRemaingForSecondReward");
                
                // Before the first reward it stays inactive whatever the timer state.
                if (PermanentSingleton<RewardsAdsController>.Instance.IsAlreadyShowAdsReward && timer == null)
                {
                    return true;
                }

                return false;
            }
        }
    }
}
