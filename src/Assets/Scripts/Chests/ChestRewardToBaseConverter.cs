/*
 * Maps a chest reward onto the shop's BaseReward type, copying its count and, for timed rewards,
 * its duration.
 */
using System.Collections.Generic;
using Assets.Scripts.Chests.StaticData;
using System;
using BubbleBirds5.Controller.Shop;

namespace Assets.Scripts.Chests
{
  public static class ChestRewardToBaseConverter
  {
    /// <summary>
    /// Reward kinds with no case here keep TypeReward.none. The timer stays 0 unless the reward is
    /// a TemporalChestReward; e.g. a temporal Fire reward with Count 1 and TimeInSec 900 gives type
    /// Fire, number 1, timerSec 900.
    /// </summary>
    public static BaseReward Convert(BaseChestReward baseChestReward)
    {
      TypeReward type = TypeReward.none;
      double timer = 0;
      int count = baseChestReward.Count;

      switch (baseChestReward.Reward)
      {
        case ChestRewardType.Coins:
          type = TypeReward.Coins;
          break;

        case ChestRewardType.Bomb:
          type = TypeReward.Bomb;
          break;

        case ChestRewardType.Fire:
          type = TypeReward.Fire;
          break;

        case ChestRewardType.Rainbow:
          type = TypeReward.Rainbow;
          break;
        case ChestRewardType.PermanentLives:
          type = TypeReward.PermanentLives;
          break;
      }


      TemporalChestReward temporalChestReward = baseChestReward as TemporalChestReward;
      if (temporalChestReward != null)
      {
        timer = temporalChestReward.TimeInSec;
      }

      return
        new BaseReward
        {
          type = type,
          number = count,
          timerSec = timer
        };
    }

    /// <summary>
    /// Yields one converted entry per input reward, in input order.
    /// </summary>
    public static List<BaseReward> ConvertToList(List<BaseChestReward> chestRewards)
    {
      List<BaseReward> result = new List<BaseReward>();

      foreach (BaseChestReward chestReward in chestRewards)
      {
        BaseReward item = Convert(chestReward);
        result.Add(item);
      }

      return result;
    }

  }
}
