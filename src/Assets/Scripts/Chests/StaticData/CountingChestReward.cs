/*
 * Chest reward variant that reports its RewardType from a private field and formats itself the
 * same way as the base class.
 */
using System;

namespace Assets.Scripts.Chests.StaticData
{
  public class CountingChestReward : BaseChestReward
  {
    private RewardType _rewardType;

    public CountingChestReward()
    {
    }

    #region Overrides of Object

    public override string ToString()
    {
      string result = string.Format("[{0}] ChestReward:{1}, count: {2}, rewardType: {3}", this.GetType(), Reward, Count, RewardType);
      return result;
    }

    #endregion

  #region Overrides of BaseChestReward

    protected override RewardType RewardType
    {
      get { return _rewardType; }
    }

  #endregion
  }
}
