/*
 * Base for chest reward data with a kind and a count, defaulting to Coins and 0; subclasses supply
 * the RewardType that GetRewardType and ToString report.
 */
namespace Assets.Scripts.Chests.StaticData
{
  public abstract class BaseChestReward
  {
    public ChestRewardType Reward;
    public int Count;

    protected abstract RewardType RewardType { get; }

    protected BaseChestReward()
    {
      Reward = ChestRewardType.Coins;
      Count = 0;
    }

    public virtual RewardType GetRewardType()
    {
      return RewardType;
    }

    public override string ToString()
    {
      string result = string.Format("[{0}] ChestReward:{1}, count: {2}, rewardType: {3}", this.GetType(), Reward, Count, RewardType);
      return result;
    }
  }
}
