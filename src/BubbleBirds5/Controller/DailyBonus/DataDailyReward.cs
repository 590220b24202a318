/*
 * One day's reward entry set in the inspector; only the first element of its reward list is used
 * as the day's reward.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Model;

namespace BubbleBirds5.Controller.DailyBonus
{
    [Serializable]
    public class DataDailyReward
    {		
        public List<BaseReward> allRewards = new List<BaseReward>();

        public BaseReward Reward
        {
            get
            {
                return allRewards[0];
            }
        }
    }
}
