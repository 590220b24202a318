/*
 * Reward ads condition kinds; none is 0 and the default value.
 */
namespace BubbleBirds5.RewardAds.Model {
    public enum TypeConditionRewardAds {
        none,
        firstLaunch,
        firstLaunchNextDay,
        loseLastLevel
    }
}
