/*
 * Turns a JSON reward array into BaseReward objects and defines a small reward descriptor.
 */
using System.Collections.Generic;
using Boomlagoon.JSON;
using CalveVel.Controller.Reward;
using CalveVel.Model.Rewards;
using CalveVel.Model.Shop;
using UnityEngine;

namespace BubbleBirds5.Controller.Shop
{
	public static class BaseRewardExtended
	{
		public static List<BaseReward> CreateRewards(this JSONArray arrRewards)
		{
			List<BaseReward> rewards = new List<BaseReward>();

			// One reward per element, in array order; an empty array gives an empty list.
			foreach (var obj in arrRewards)
			{
				BaseReward baseReward = new BaseReward(obj.Obj);
				rewards.Add(baseReward);
			}

			return rewards;
		}
	}

	public class RewardData
	{
		public TypeReward Id;
		/// <summary>
		/// The string fields start empty rather than null.
		/// </summary>
		public string StrId = string.Empty;
		public string KeyLocalize = string.Empty;
	}
}
