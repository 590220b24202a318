/*
 * A reward that grants some number of boosts of one GameBoostType. It reads and writes itself as
 * JSON under the keys count and boost, and compares by both fields, so equal rewards also share a
 * hash.
 */
using BubbleBirds5.Model.Boosts;
using System;
using Boomlagoon.JSON;
using CalveVel.Model.Rewards;


namespace BubbleBirds5.Model.Rewards
{
    /// <summary>
    /// Represents reward with boosts count.
    /// </summary>
    public class BoostReward : RewardBase
    {
        /// <summary>
        /// Gets boosts count.
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// Gets boosts type.
        /// </summary>
        public GameBoostType BoostType { get; set; }

        public BoostReward()
        {
        }

        public BoostReward(GameBoostType type, int value)
        {
            BoostType = type;
            Count = value;
        }

        public override string AnalyticInfo
        {
            get
            {
                // Example: three ExtraMoves boosts give "3 ExtraMoves".
                return String.Format("{0} {1}", Count, BoostType);
            }
        }

        public override int AnalyticAmountBought {
            get{ return Count; }
        }

        public override string ID
        {
            get
            {
                return "Boost";
            }
        }

        public override void Init(JSONObject jsonObject)
        {
            // An absent key leaves the current value in place. Numbers are truncated to int, and
            // the boost is read as the enum's numeric value, which is the form ToJSON writes.
            if (jsonObject.ContainsKey("count"))
            {
                Count = (int)jsonObject.GetNumber("count");
            }
            if (jsonObject.ContainsKey("boost"))
            {
                BoostType = (GameBoostType)jsonObject.GetNumber("boost");
            }
        }

        public override IReward Clone()
        {
            return new BoostReward(BoostType, Count);
        }

        public override JSONObject ToJSON()
        {
            JSONObject json = base.ToJSON();
            json.Add("boost", (int)BoostType);
            json.Add("count", Count);
            return json;
        }

        public override bool Equals(Object obj)
        {
            BoostReward reward = obj as BoostReward;
            if (reward == null)
            {
                return false;
            }

            return Equals(reward);
        }

        protected bool Equals(BoostReward other)
        {
            return Count == other.Count && BoostType == other.BoostType;
        }

        public override int GetHashCode()
        {
            // Multiplication binds before XOR: a Count of 2 and a boost value of 1 give 794 ^ 1 =
            // 795. Rewards that are equal always share a hash.
            return Count * 397 ^ (int)BoostType;
        }
    }
}
