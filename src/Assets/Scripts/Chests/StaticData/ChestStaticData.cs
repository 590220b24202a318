/*
 * Configured description of a chest: its id, type, rewards and open-condition parameters.
 */
using System.Collections.Generic;
using System.Text;

namespace Assets.Scripts.Chests.StaticData
{
  public class ChestStaticData
  {
    public string ID;
    public ChestType Type;
    public List<BaseChestReward> Rewards;
    public ChestOpenConditionParameter OpenConditionParameter;

    /// <summary>
    /// A null Rewards list prints as an empty rewards part; rewards are concatenated without
    /// separators.
    /// </summary>
    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      if (Rewards != null)
      {
        foreach (BaseChestReward chestReward in Rewards)
        {
          sb.Append(chestReward.ToString());
        }
      }

      string openCondiditaionString = sb.ToString();

      string result = string.Format("[{0}] Id:{1}, Type: {2}, Rewards : {3}, Condiion: {4}", GetType().Name, ID, Type, openCondiditaionString, OpenConditionParameter);
      return result;
    }
  }
}
