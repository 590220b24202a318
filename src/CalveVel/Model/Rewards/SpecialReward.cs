/*
 * Reward made of an id and a list of BaseReward entries, read from and written to an "id" string
 * and a "rewards" array. AnalyticInfo joins each entry's AnalyticInfoReward with commas and no
 * space. Rewards exposes the list itself rather than a copy. Equals requires the same id and the
 * same entries in the same order.
 */
using System;
using CalveVel.Model.Shop;
using Boomlagoon.JSON;
using System.Collections.Generic;
using BubbleBirds5.Controller.Shop;
using CalveVel.Helpers.Singleton;
using UnityEngine;

namespace CalveVel.Model.Rewards
{
	public class SpecialReward : RewardBase
	{
		/// <summary>
		/// Starts empty rather than null, so ID.GetHashCode and ID.Equals work before any id is
		/// set.
		/// </summary>
		private string                   _id            = String.Empty;
		private List<BaseReward> _allRewards     = new List<BaseReward>();

		
		public SpecialReward(List<BaseReward> rewards, string id = null)
		{
			if (id != null)
			{
				_id = id;
			}
			if (rewards != null)
			{
				// The list is copied, so later changes to the caller's list do not reach this
				// reward.
				_allRewards = new List<BaseReward>(rewards);
			}
		}

		public SpecialReward()
		{
		}

		public override string ID
		{
			get { return _id; }
		}

		public override int AnalyticAmountBought
		{
			get { return 1; }
		}

		public override string AnalyticInfo
		{
			get
			{
				string res = string.Empty;
				var written = false;
				foreach (var baseReward in _allRewards)
				{
					res += (written ? "," : string.Empty) + baseReward.AnalyticInfoReward;
					written = true;
				}
                return res;
			}
		}

		public override List<BaseReward> Rewards
		{
			get { return _allRewards; }
		}

		public override void Init(JSONObject jsonObject)
		{
			// Clearing first makes a second Init replace the entries instead of appending to them.
			_allRewards.Clear();
			
			if (jsonObject.ContainsKey("id"))
			{
				_id = jsonObject.GetString("id");
			}
			if (jsonObject.ContainsKey("rewards"))
			{
				var rArray = jsonObject.GetArray("rewards");
				if (rArray != null)
				{
					foreach (JSONValue rewardJSON in rArray)
					{
						_allRewards.Add(new BaseReward(rewardJSON.Obj));
					}
				}
				else
				{
					// Logged when the key exists but GetArray gives null; the entries stay empty.
					Debug.LogError("No rewards to shopItem: " + _id);
				}
			}
			
		}

		public override IReward Clone()
		{
			// The copied list holds the same BaseReward references as this one.
			var specialReward = new SpecialReward(new List<BaseReward>(_allRewards), _id);
			return specialReward;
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

			var arr = new JSONArray();
			if (_allRewards != null)
			{
				foreach (var reward in _allRewards)
				{
					arr.Add(reward.ToJSON());
				}
			}
			// The array is written even when empty, so Init always finds the "rewards" key on
			// reload.
			json.Add("rewards", arr);

			return json;
		}

		public override bool Equals(object obj)
		{
			var reward = obj as SpecialReward;
			if (reward == null)
			{
				return false;
			}

			return Equals(reward);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Hashes the id and the number of rewards, so equal rewards with separate lists
				// get the same hash.
				int hashCode = ID.GetHashCode()*397 ^ (_allRewards != null ? _allRewards.Count : 0);
				return hashCode;
			}
		}

		protected bool Equals(SpecialReward other)
		{
			var rewardsEquals = false;
			if (_allRewards == null && other._allRewards == null)
			{
				rewardsEquals = true;
			}
			else if (_allRewards != null && other._allRewards != null)
			{
				if (_allRewards.Count.Equals(other._allRewards.Count))
				{
					rewardsEquals = true;
					for (int i = 0; i < _allRewards.Count; i++)
					{
						if (!_allRewards[i].Equals(other._allRewards[i]))
						{
							rewardsEquals = false;
							break;
						}
					}
				}
			}

			return ID.Equals(other.ID) && rewardsEquals;
		}
	}
}
