/*
 * Timed chest reward of kind Temporal, with a duration in seconds that ChestRewardToBaseConverter
 * copies into timerSec.
 */
namespace Assets.Scripts.Chests.StaticData
{
  public class TemporalChestReward : BaseChestReward
  {
    public double TimeInSec;
    private RewardType _rewardType;

    /// <summary>
    /// Runs after the base constructor, so Count ends as 1 here instead of the base default 0.
    /// </summary>
    public TemporalChestReward()
    {
      _rewardType = RewardType.Temporal;

      Count = 1;
      TimeInSec = 0;
    }


#region Overrides of BaseChestReward

    protected override RewardType RewardType
    {
      get { return _rewardType; }
    }

#endregion


    public override string ToString()
    {
      string result = string.Format("[{0}] ChestReward:{1}, count: {2}, rewardType: {3}, timeInSec: {4}", this.GetType(), Reward, Count, RewardType, TimeInSec);
      return result;
    }
  }
}
