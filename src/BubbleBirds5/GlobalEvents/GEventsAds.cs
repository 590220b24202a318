/*
 * Nests the ad-related global event types: banner and interstitial visibility changes that carry
 * an IsShowed flag, and a reward event that carries the reward data plus a ByAds flag.
 */
using BubbleBirds5.RewardAds.Model;

namespace BubbleBirds5.GlobalEvents
{
    public sealed class GEventsAds
    {
        public sealed class BannerVisibilityChange : GlobalEvent
        {
            public bool IsShowed;
        }

        public sealed class InterstitialVisibilityChange : GlobalEvent
        {
            public bool IsShowed;
        }

        public sealed class GetReward : GlobalEvent
        {
            public DataItemRewardAds Reward;
            public bool ByAds;
        }
    }
}
