/*
 * Energy reward holding an amount and a ChangeMax flag, stored as "value" and "changeMax" in JSON.
 */
using Boomlagoon.JSON;

namespace CalveVel.Model.Rewards
{
	public class EnergyReward : RewardBase
	{
		public EnergyReward()
		{
			Value = 0;
		}

		public EnergyReward(int value, bool changeMax = false)
		{
			Value = value;
			ChangeMax = changeMax;
		}

		public override int AnalyticAmountBought
		{
			get { return Value; }
		}

		public override string AnalyticInfo
		{
			get
			{
				return string.Format("{0} {1}", Value, ID);
			}
		}

		/// <summary>
		/// A fixed string, also used as the unit in AnalyticInfo, for example "5 Energy".
		/// </summary>
		public override string ID
		{
			get { return "Energy";}
		}

		public bool ChangeMax { get; private set; }
		public int Value { get; private set; }

		public static EnergyReward Create(int value)
		{
			var energyReward = new EnergyReward(value);
			return energyReward;
		}

		public override void Init(JSONObject jsonObject)
		{
			// "value" is required here. "changeMax" is optional and, when absent, leaves the flag
			// as it was, which is false for a new instance.
			Value = (int) jsonObject.GetNumber("value");
			if (jsonObject.ContainsKey("changeMax"))
				ChangeMax = jsonObject.GetBoolean("changeMax");
		}

		public override IReward Clone()
		{
			// The clone takes Value and ChangeMax.
			var energyReward = new EnergyReward(Value, ChangeMax);
			return energyReward;
		}

		public override void Init(string json)
		{
			Init(JSONObject.Parse(json));
		}

		public override JSONObject ToJSON()
		{
			var json = base.ToJSON();
			json.Add("value", Value);
			// changeMax is always written, so a saved reward reloads with the same flag.
			json.Add("changeMax", ChangeMax);
			return json;
		}
	}
}
