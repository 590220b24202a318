/*
 * A single flag telling whether a reward ads condition is active.
 */
namespace BubbleBirds5.RewardAds.Model {
    public interface IRewardAdsCondition {
        bool IsActiveCondition { get; }
    }
}
