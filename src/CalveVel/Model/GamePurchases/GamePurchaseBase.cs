/*
 * Purchase of a reward for a currency cost, stored as JSON whose "type" field names the concrete
 * class. Parse creates that class by reflection and fills it through the virtual Init. ToJSON
 * writes the same fields back, so subclasses can extend both steps.
 */
using System;
using Boomlagoon.JSON;
using CalveVel.Model.Currency;
using CalveVel.Model.Rewards;

namespace CalveVel.Model.GamePurchases
{
	public class GamePurchaseBase : IGamePurchase
	{
		protected IReward _reward;
		protected GameCurrency _cost;

		public GamePurchaseBase() {}

		public GamePurchaseBase(string id, IReward reward, GameCurrency cost)
		{
			ID = id;
			_reward = reward;
			_cost = cost;
		}

		public IReward Reward { get { return _reward; } }

		public GameCurrency Cost {
			get {
				return _cost; 
			}
		}

		public string Name { get; set; }

		public string ID { get; private set; }

		public string PurchaseType { get; private set; }

		public static IGamePurchase Parse(string str)
		{
			return Parse(JSONObject.Parse(str));
		}

		public static IGamePurchase Parse(JSONObject obj)
		{
			// An unresolved name, or a type that is not an IGamePurchase, ends in the
			// ArgumentException below; the type also needs a parameterless constructor for
			// Activator.CreateInstance.
			var type = Type.GetType(obj.GetString("type"));
			if (type != null)
			{
				var gamePurchase = Activator.CreateInstance(type) as IGamePurchase;
				if (gamePurchase != null)
				{
					gamePurchase.Init(obj);
					return gamePurchase;
				}
			}

			throw new ArgumentException("Cannot parse string. GamePurchase is not found.");
		}

		public void Init(string str)
		{
			Init(JSONObject.Parse(str));
		}

		public virtual void Init(JSONObject obj)
		{
			// Every key is optional; an absent key leaves its field as it was, so calling Init on
			// an existing object updates only the given fields.
			if(obj.ContainsKey("reward"))
				_reward = RewardBase.Parse(obj.GetObject("reward"));

			if(obj.ContainsKey("cost"))
				_cost = GameCurrency.Parse(obj.GetObject("cost"));

			if(obj.ContainsKey("name"))
				Name = obj.GetString("name");

			if(obj.ContainsKey("id"))
				ID = obj.GetString("id");

			// PurchaseType keeps the raw "type" text; ToJSON does not write it back.
			if(obj.ContainsKey("type"))
				PurchaseType = obj.GetString("type");
		}

		public virtual JSONObject ToJSON()
		{
			// Reward and cost must both be set, since their ToJSON is called; the runtime class's
			// full name lets Parse rebuild the same class.
			return new JSONObject
			{
				{"type", GetType().FullName},
				{"id", ID},
				{"name", Name},
				{"reward", _reward.ToJSON()},
				{"cost", _cost.ToJSON()}
			};
		}
		
		public IGamePurchase Clone()
		{
			// Builds a GamePurchaseBase from the ID and clones of the reward and cost.
			return new GamePurchaseBase(ID, Reward.Clone(), Cost.Clone());
		}

		public override string ToString()
		{
			return ToJSON().ToString();
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// Objects of different runtime classes never compare equal, even with matching fields.
			if (obj.GetType() != this.GetType()) return false;
			return Equals((GamePurchaseBase) obj);
		}

		protected bool Equals(GamePurchaseBase other)
		{
			return Equals(ID, other.ID) && Equals(_reward, other._reward) && Equals(_cost, other._cost);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = (_reward != null ? _reward.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (_cost != null ? _cost.GetHashCode() : 0);
				hashCode = hashCode ^ (ID != null ? ID.GetHashCode() : 0);
				hashCode = hashCode ^ (Name != null ? Name.GetHashCode() : 0);

				return hashCode;
			}
		}
	}
}
