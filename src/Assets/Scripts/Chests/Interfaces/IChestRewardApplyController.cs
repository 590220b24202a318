/*
 * Declares applying a list of chest rewards in one call.
 */
using System.Collections.Generic;
using Assets.Scripts.Chests.StaticData;

namespace Assets.Scripts.Chests.Interfaces
{
    public interface IChestRewardApplyController
    {
        void ApplyReward(List<BaseChestReward> chestRewards);
    }
}
