/*
 * A reward that grants some number of power-ups of one PowerUpType, stored in JSON as powerup and
 * count. Like the boost reward, it compares and hashes over both fields, so rewards that are equal
 * also hash alike.
 */
using BubbleBirds5.Model.PowerUps;
using System;
using Boomlagoon.JSON;
using CalveVel.Model.Rewards;

namespace Model.Rewards
{
    public class PowerUpReward : RewardBase
    {
        public int Count { get; set; }

        public PowerUpType PowerUpType { get; set; }

        public PowerUpReward()
        {
        }

        public PowerUpReward(PowerUpType type, int value)
        {
            PowerUpType = type;
            Count = value;
        }

        public override int AnalyticAmountBought {
            get{ return Count; }
        }

        public override string AnalyticInfo
        {
            get
            {
                // Example: three Bomb power-ups give "3 Bomb".
                return String.Format("{0} {1}", Count, PowerUpType);
            }
        }

        public override string ID
        {
            get
            {
                return "PowerUp";
            }
        }

        public override void Init(JSONObject jsonObject)
        {
            // Absent keys keep their current values. The power-up is read back from the enum
            // number that ToJSON writes, and fractional numbers are truncated.
            if (jsonObject.ContainsKey("count"))
            {
                Count = (int)jsonObject.GetNumber("count");
            }
            if (jsonObject.ContainsKey("powerup"))
            {
                PowerUpType = (PowerUpType)jsonObject.GetNumber("powerup");
            }
        }

        public override IReward Clone()
        {
            return new PowerUpReward(PowerUpType, Count);
        }

        public override JSONObject ToJSON()
        {
            JSONObject json = base.ToJSON();
            json.Add("powerup", (int)PowerUpType);
            json.Add("count", Count);
            return json;
        }

        public override bool Equals(Object obj)
        {
            PowerUpReward reward = obj as PowerUpReward;
            if (reward == null)
            {
                return false;
            }

            return Equals(reward);
        }

        protected bool Equals(PowerUpReward other)
        {
            return Count == other.Count && PowerUpType == other.PowerUpType;
        }

        public override int GetHashCode()
        {
            // Evaluated as (Count * 397) ^ type, so a Count of 1 and a type value of 2 give 397 ^
            // 2 = 399.
            return Count * 397 ^ (int)PowerUpType;
        }
    }
}
