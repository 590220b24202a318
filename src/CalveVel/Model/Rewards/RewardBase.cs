/*
 * Base for rewards stored as JSON. ToJSON writes the concrete class's full name under "Type" and
 * subclasses add their own fields. Parse reverses this by finding that type, creating an instance
 * and calling Init on it.
 */
using System;
using Boomlagoon.JSON;
using UnityEngine;
using System.Collections.Generic;
using BubbleBirds5.Controller.Shop;
using CalveVel.Helpers.Singleton;

namespace CalveVel.Model.Rewards
{
	public abstract class RewardBase : IReward
	{
		protected RewardBase()
		{
		}

		#region Implementation of IReward

		public abstract string ID { get; }

		public virtual List<BaseReward> Rewards
		{
			get { return new List<BaseReward>(); }
		}

		public abstract string AnalyticInfo { get; }
		public abstract int AnalyticAmountBought { get; }

		public static IReward Parse(string str)
		{
			return Parse(JSONObject.Parse(str));
		}

		public static IReward Parse(JSONObject jsonObject)
		{
			// Type.GetType with a namespace-qualified name resolves types only in the calling
			// assembly or mscorlib. Activator needs a public parameterless constructor.
			var type = Type.GetType(jsonObject.GetString("Type"));
			if (type != null)
			{
				var reward = Activator.CreateInstance(type) as RewardBase;
				if (reward != null)
				{
					reward.Init(jsonObject);
					return reward;
				}
			}

			// Reached when the type cannot be resolved or is not a RewardBase.
			throw new ArgumentException("Cannot parse string. Reward " + jsonObject.GetString("Type") + " is not found.");
		}

		public abstract void Init(JSONObject jsonObject);

		public abstract IReward Clone();

		public virtual void Init(string json)
		{
			Init(JSONObject.Parse(json));
		}

		public virtual JSONObject ToJSON()
		{
			var json = new JSONObject();
			json.Add("Type", GetType().FullName);
			return json;
		}

		public override string ToString()
		{
			return ToJSON().ToString();
		}

		#endregion
	}
}
