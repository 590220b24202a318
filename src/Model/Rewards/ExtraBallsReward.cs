/*
 * A reward that grants a count of extra balls, stored in JSON under the key count. It equals
 * another extra-balls reward only when the counts match, and its hash is the count itself, so
 * equal rewards hash alike.
 */
using Boomlagoon.JSON;
using CalveVel.Model.Rewards;
using System;


namespace Model.Rewards
{
    public class ExtraBallsReward : RewardBase
    {
        public int Count { get; set; }

        public ExtraBallsReward()
        {
        }

        public ExtraBallsReward(int value)
        {
            Count = value;
        }

        public override int AnalyticAmountBought {
            get{ return Count; }
        }

        public override string AnalyticInfo
        {
            // Example: a count of 5 gives "5 ExtraBalls".
            get { return String.Format("{0} {1}", Count, ID); }
        }

        public override string ID
        {
            get
            {
                return "ExtraBalls";
            }
        }

        public override void Init(JSONObject jsonObject)
        {
            // A missing count key leaves Count as it was, which is 0 for an instance made with the
            // parameterless constructor. Fractional numbers are truncated.
            if (jsonObject.ContainsKey("count"))
            {
                Count = (int)jsonObject.GetNumber("count");
            }
        }

        public override IReward Clone()
        {
            return new ExtraBallsReward(Count);
        }

        public override JSONObject ToJSON()
        {
            JSONObject json = base.ToJSON();
            json.Add("count", Count);
            return json;
        }

        public override bool Equals(Object obj)
        {
            ExtraBallsReward reward = obj as ExtraBallsReward;
            if(reward == null)
            {
                return false;
            }

            return Equals(reward);
        }

        protected bool Equals(ExtraBallsReward other)
        {
            return Count == other.Count;
        }

        public override int GetHashCode()
        {
            return Count;
        }
    }
}
