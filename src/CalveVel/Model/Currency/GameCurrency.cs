/*
 * Named amount of one currency that raises ValueChanged on every set. It converts to and from a
 * one-key JSON object like {"coins": 50}, and Merge joins two amounts of the same currency.
 */
using System;
using Boomlagoon.JSON;
using System.Linq;

namespace CalveVel.Model.Currency
{
	public class GameCurrency
	{
		public event Action<GameCurrency, float, float> ValueChanged;

		private float _value;

		private GameCurrency()
		{
		}

		public GameCurrency(string name)
		{
			Name = name;
		}

		public string Name { get; set; }

		public float Value
		{
			get
			{
				return _value;
			}
			set
			{
				var prevValue = _value;
				_value = value;

				var delta = 0f;

				// 10 to 15 gives delta 5. Delta stays 0 when the old value was zero or unchanged,
				// so 0 to 15 gives 0; the event still fires in every case.
				if (Math.Abs(prevValue) > float.Epsilon && Math.Abs(prevValue - _value) > float.Epsilon)
				{
					delta = _value - prevValue;
				}


				if (ValueChanged != null)
				{
					ValueChanged(this, Value, delta);
				}
			}
		}

		public static GameCurrency Parse(string str)
		{
			return Parse(JSONObject.Parse(str));
		}

		public static GameCurrency Parse(JSONObject obj)
		{
			// Name and amount both come from the first key; an empty object makes First throw.
			return new GameCurrency()
			{
				Value = (float)obj.GetNumber(obj.First().Key),
				Name = obj.First().Key
			};
		}
		
		public override string ToString()
		{
			return ToJSON().ToString();
		}
		
		public JSONObject ToJSON()
		{
			return new JSONObject
			{
				{Name, Value}
			};
		}

		public void AddToJSON(JSONObject obj)
		{
			obj.Add(Name, Value);
		}

		public static GameCurrency Merge(GameCurrency gameCurrency1, GameCurrency gameCurrency2)
		{
			// Different names throw; equal names keep the larger value, 30 and 45 giving 45.
			if (!gameCurrency1.Name.Equals(gameCurrency2.Name))
			{
				throw new ArgumentException("Cannot merge different currency type");
			}
			
			return new GameCurrency()
			{
				Value = gameCurrency1.Value > gameCurrency2.Value ? gameCurrency1.Value : gameCurrency2.Value,
				Name = gameCurrency1.Name
			};
		}

		public override bool Equals(object obj)
		{
			var tmp = obj as GameCurrency;
			if (tmp == null)
			{
				return false;
			}

			return Equals(tmp);
		}

		protected bool Equals(GameCurrency other)
		{
			// Values are compared exactly, with no tolerance.
			return Name.Equals(other.Name) && Value.Equals(other.Value);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = Name.GetHashCode();
				hashCode = (hashCode * 397) ^ Value.GetHashCode();
				return hashCode;
			}
		}

		/// <summary>
		/// The copy starts with no ValueChanged subscribers.
		/// </summary>
		public GameCurrency Clone()
		{
			return new GameCurrency
			{
				Name = Name,
				Value = Value
			};
		}
	}
}
