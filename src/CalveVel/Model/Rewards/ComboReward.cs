/*
 * Groups several rewards into one and delegates to each item. ID concatenates the item IDs,
 * AnalyticInfo joins their texts with commas, ToJSON nests each item's JSON under "Items", and
 * Init rebuilds the items through RewardBase.Parse. Clone clones every item into a new list.
 */
using System;
using Boomlagoon.JSON;
using System.Collections.Generic;
using System.Linq;

namespace CalveVel.Model.Rewards
{
	public class ComboReward : RewardBase
	{
		private List<IReward> _items;

		public ComboReward()
		{
			_items = new List<IReward>();
		}

		public override string ID
		{
			get
			{
				var result = string.Empty;
				foreach (var item in _items)
				{
					// Example: an EnergyReward followed by a PermanentReward with id "x" gives
					// "Energyx", and a CurrencyReward adds nothing.
					result += item.ID;
				}
				return result;
			}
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
				bool written = false;
				foreach (var item in _items)
				{
					res += (written ? ", " : string.Empty) + item.AnalyticInfo;
					written = true;
				}
				return res;
			}
		}

		public static ComboReward Create(IEnumerable<IReward> rewards)
		{
			var comboReward = new ComboReward();
			comboReward._items.AddRange(rewards);
			return comboReward;
		}

		public override void Init(string json)
		{
			Init(JSONObject.Parse(json));
		}

		public override void Init(JSONObject jsonObject)
		{
			var jsonArray = jsonObject.GetArray("Items");
			int iCount = jsonArray.Length;
			for (int i = 0; i < iCount; i++)
			{
				var reward = Parse(jsonArray[i].Obj);
				_items.Add(reward);
			}
		}

		public IEnumerable<IReward> GetRewards()
		{
			return _items;
		}

		public T GetReward<T>()
			where T : IReward
		{
			// Matches the exact runtime type, so subclasses of T are not found. With no match, the
			// null from Find is cast to T.
			return (T) _items.Find(x => x.GetType() == typeof (T));
		}

		public override JSONObject ToJSON()
		{
			var json = base.ToJSON();
			var ja = new JSONArray();
			int iCount = _items.Count;
			for (int i = 0; i < iCount; i++)
			{
				ja.Add(_items[i].ToJSON());
			}
			json.Add("Items", ja);
			return json;
		}

		public override bool Equals(object obj)
		{
			var reward = obj as ComboReward;
			if (reward == null)
			{
				return false;
			}

			return Equals(reward);
		}

		protected bool Equals(ComboReward other)
		{
			if (other._items.Count != _items.Count)
			{
				return false;
			}

			// Order does not matter: each item here only has to equal some item in the other list
			// of the same length.
			for (var i = 0; i < _items.Count; i++)
			{
				var idx = other._items.FindIndex(x => x.Equals(_items[i]));
				if (idx < 0)
					return false;
			}

			return true;
		}

		public override int GetHashCode()
		{
			// Uses only the item count, which equal combos always share.
			return (_items == null ? 0 : _items.Count);
		}

		public override IReward Clone()
		{
			var clone = new ComboReward();
			var iCount = _items.Count;
			for (int i = 0; i < iCount; i++)
			{
				clone._items.Add(_items[i].Clone());
			}
			return clone;
		}
	}
}
