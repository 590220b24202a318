using BubbleBirds5.Controller.Shop;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Helper
{
    /// <summary>
    /// Gives the icon sprite name of a reward named by its shop string.
    /// </summary>
    public static class SpriteManager
    {
        public static string GetIconName(string rewardName)
        {
            return PermanentSingleton<RewardApplyController>.Instance.GetNameIconForReward(rewardName.ToRewardType());
        }
    }
}
