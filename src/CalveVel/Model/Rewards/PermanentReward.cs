/*
 * Reward described by an optional string id and an integer parameter. JSON saving writes each only
 * when it is set, and loading reads each only when its key is present.
 */
using System;
using Boomlagoon.JSON;

namespace CalveVel.Model.Rewards
{
	public class PermanentReward : RewardBase
	{
		private string _id;

		public PermanentReward(int param, string id = null)
		{
			// Passing null leaves _id null, so ID stays null until Init reads an "id" key.
			if (id != null)
			{
				_id = id;
			}
			PermanentParam = param;
		}

		public PermanentReward()
		{
		}

		public override string ID
		{
			get { return _id; }
		}

		public int PermanentParam { get; set; }
		
		public override int AnalyticAmountBought
		{
			get { return 1; }
		}

		public override string AnalyticInfo
		{
			get
			{
				return string.Format("{0} {1}", PermanentParam, ID);
			}
		}

		public static PermanentReward Create(int param = 0)
		{
			var permanentReward = new PermanentReward(param);
			return permanentReward;
		}

		public override void Init(JSONObject jsonObject)
		{
			if (jsonObject.ContainsKey("id"))
			{
				_id = jsonObject.GetString("id");
			}
			if (jsonObject.ContainsKey("param"))
			{
				PermanentParam = (int) jsonObject.GetNumber("param");
			}
		}

		public override IReward Clone()
		{
			var permanentReward = new PermanentReward(PermanentParam, _id);
			return permanentReward;
		}

		public override void Init(string json)
		{
			Init(JSONObject.Parse(json));
		}

		public override JSONObject ToJSON()
		{
			var json = base.ToJSON();
			if (!string.IsNullOrEmpty(_id))
			{
				json.Add("id", _id);
			}
			// A zero parameter is left out. Since Init leaves PermanentParam at 0 when "param" is
			// missing, zero still round-trips.
			if (PermanentParam != 0)
			{
				json.Add("param", PermanentParam);
			}
			return json;
		}

		public override bool Equals(object obj)
		{
			var reward = obj as PermanentReward;
			if (reward == null)
			{
				return false;
			}

			return Equals(reward);
		}

		protected bool Equals(PermanentReward other)
		{
			// ID is compared with ==, so two null IDs count as equal.
			return ID == other.ID && PermanentParam.Equals(other.PermanentParam);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Only the parameter feeds the hash, which still agrees with Equals because equal
				// rewards share it.
				int hashCode = "param".GetHashCode()*397 ^ PermanentParam.GetHashCode();
				return hashCode;
			}
		}
	}
}
