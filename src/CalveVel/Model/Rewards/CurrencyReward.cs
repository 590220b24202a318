/*
 * Wraps a GameCurrency amount as a reward that is saved and loaded under the "currency" key. The
 * currency's value and name feed the analytics text.
 */
using System;
using Boomlagoon.JSON;
using CalveVel.Model.Currency;

namespace CalveVel.Model.Rewards
{
	public class CurrencyReward : RewardBase
	{
		public CurrencyReward()
		{
		}

		public GameCurrency Currency { get; set; }

		public static CurrencyReward Create(GameCurrency currency)
		{
			// Stores currency.Clone() rather than the instance passed in, as Clone below does.
			var currencyReward = new CurrencyReward
			{
				Currency = currency.Clone()
			};
			return currencyReward;
		}

		public override int AnalyticAmountBought
		{
			// The currency value is cast to int for the analytics count.
			get { return (int)Currency.Value; }
		}

		public override string AnalyticInfo
		{
			get
			{
				return string.Format("{0} {1}", Currency.Value, Currency.Name);
			}
		}

		public override string ID
		{
			// Always empty, so it adds nothing to a ComboReward's joined ID.
			get { return string.Empty; }
		}

		public override void Init(JSONObject jsonObject)
		{
			Currency = GameCurrency.Parse(jsonObject.GetObject("currency"));
		}

		public override IReward Clone()
		{
			var currencyReward = new CurrencyReward
			{
				Currency = Currency.Clone()
			};
			return currencyReward;
		}

		public override void Init(string json)
		{
			Init(JSONObject.Parse(json));
		}

		public override JSONObject ToJSON()
		{
			var json = base.ToJSON();
			json.Add("currency", Currency.ToJSON());
			return json;
		}

		public override bool Equals(object obj)
		{
			var reward = obj as CurrencyReward;
			if (reward == null)
			{
				return false;
			}

			return Equals(reward);
		}

		protected bool Equals(CurrencyReward other)
		{
			// Equality and the hash both come from Currency alone.
			return Currency.Equals(other.Currency);
		}

		public override int GetHashCode()
		{
			return Currency.GetHashCode();
		}
	}
}
