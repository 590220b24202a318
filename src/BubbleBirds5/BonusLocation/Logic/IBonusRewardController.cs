/*
 * Relates resource counts to chests: the count each chest needs, the maximum count, available
 * rewards and a check for a resource count and chest index.
 */
using System.Collections.Generic;
using BubbleBirds5.Controller.Shop;

namespace BubbleBirds5.BonusLocation.Logic
{
    public interface IBonusRewardController
    {   
        int CountChests { get; }
        int MaxResourceCount { get; }
        List<BaseReward> AvailableRewards { get; }

        int GetResourceCountByChest(int index);
        void CheckForReward(int resourceCount, int currentChest);
    }
}
