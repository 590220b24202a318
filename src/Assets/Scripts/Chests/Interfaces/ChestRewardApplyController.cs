/*
 * Applies a chest's rewards by converting each one to a BaseReward and passing it to the
 * RewardApplyController singleton.
 */
using System.Collections.Generic;
using Assets.Scripts.Chests.StaticData;
using BubbleBirds5.Controller.Shop;
using CalveVel.Helpers.Singleton;

namespace Assets.Scripts.Chests.Interfaces
{
  public class ChestRewardApplyController: IChestRewardApplyController
  {
    private ChestRewardApplyController()
    {
    }


    public static IChestRewardApplyController Create()
    {
      return new ChestRewardApplyController();
    }

    #region Implementation of IChestRewardApplyController

    public void ApplyReward(List<BaseChestReward> chestRewards)
    {
      foreach (var chestReward in chestRewards)
      {
        ApplyReward(chestReward);
      }
    }


    #endregion


    /// <summary>
    /// When no RewardApplyController instance exists, the converted reward is dropped without
    /// error; the second argument is passed as null.
    /// </summary>
    private void ApplyReward(BaseChestReward chestReward)
    {
      BaseReward reward = ChestRewardToBaseConverter.Convert(chestReward);
      if (PermanentSingleton <RewardApplyController>.Exist)
      {
        PermanentSingleton<RewardApplyController>.Instance.ApplyReward(reward, null);
      }
    }


  }
}
