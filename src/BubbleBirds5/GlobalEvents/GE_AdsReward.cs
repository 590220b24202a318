/*
 * Global event carrying a reward-ads item, nested in a container class for its event area.
 */
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.RewardAds.Model;

namespace BubbleBirds5.GlobalEvents 
{
    public class GE_AdsReward 
    {
        public sealed class GetReward : GlobalEvent
        {
            public DataItemRewardAds reward;
        }
    }
}
