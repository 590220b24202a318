/*
 * Reward ads view states, numbered 0 to 3 in declaration order.
 */
namespace BubbleBirds5.RewardAds.View {
    public enum StateAdsReward {
        none,
        preShowReward,
        shooseReward,
        afterChooseReward
    }
}
