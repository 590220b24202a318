/*
 * Models a game boost identified by its GameBoostType, with a localized name and description, JSON
 * reading and writing, and a price looked up in one table shared by all boosts. Parsing with
 * parcePrice set is the only way that table is filled, so a price read before such a parse falls
 * back to the default.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;

namespace BubbleBirds5.Model.Boosts
{
    public class Boost
    {
        private const int DEFAULT_PRICE = 10;

        /// <summary>
        /// Keyed by boost type; the first price parsed for a type stays, and later prices for that
        /// type are ignored.
        /// </summary>
        private static Dictionary<GameBoostType, int> _prices = new Dictionary<GameBoostType, int>();

        private Boost()
        {
        }

        public Boost(GameBoostType type)
        {
            Type = type;
        }

        /// <summary>
        /// Types without a table entry cost DEFAULT_PRICE, which is 10 until a priced parse adds
        /// that type.
        /// </summary>
        public int Price
        {
            get
            {
                if (!_prices.ContainsKey(Type))
                    return DEFAULT_PRICE;
                return _prices[Type];
            }
        }

        public GameBoostType Type { get; private set; }

        public string Name
        {
            get
            {
                switch (Type)
                {
                    case GameBoostType.ExtraMoves:
                        return I2.Loc.ScriptLocalization.Get("ExtraMoves_name");
                    case GameBoostType.ComboPowerUps:
                        return I2.Loc.ScriptLocalization.Get("Combo_name");
                    case GameBoostType.BossHP:
                        return I2.Loc.ScriptLocalization.Get("BossHP_name");
                }

                // Types outside the three cases get this fixed literal rather than a localized
                // string.
                return "ololo";
            }
        }

        public string Desciption
        {
            get
            {
                switch (Type)
                {
                    case GameBoostType.ExtraMoves:
                        return I2.Loc.ScriptLocalization.Get("ExtraMoves_desciption");
                    case GameBoostType.ComboPowerUps:
                        return I2.Loc.ScriptLocalization.Get("Combo_desciption");
                    case GameBoostType.BossHP:
                        return I2.Loc.ScriptLocalization.Get("BossHP_desciption");
                }

                return "Lorem Ipsum is simply dummy text of the printing and typesetting industry.";
            }
        }

        public static Boost Parse(string str)
        {
            // Parses without prices, so a price in the string is ignored and the shared table is
            // left untouched.
            return Parse(JSONObject.Parse(str));
        }

        public static Boost Parse(JSONObject obj, bool parcePrice = false)
        {
            // An unknown type name makes Enum.Parse throw, and nothing here catches it.
            var type = (GameBoostType) Enum.Parse(typeof(GameBoostType), obj.GetString("type"));
            if (parcePrice)
            {
                if (!_prices.ContainsKey(type))
                    _prices.Add(type, (int) obj.GetNumber("price"));
            }

            return new Boost(type);
        }

        public override string ToString()
        {
            return ToJSON().ToString();
        }

        public JSONObject ToJSON()
        {
            var price = Price;
            return new JSONObject
            {
                {"type", Type.ToString()},
                {"price", price}
            };
        }

        public Boost Clone()
        {
            var boost = new Boost();
            boost.Type = Type;
            return boost;
        }

        public override bool Equals(object obj)
        {
            var other = obj as Boost;
            if (other == null) return false;
            return Equals(other);
        }

        protected bool Equals(Boost other)
        {
            // Price depends only on Type and the shared table, so two boosts of one type compare
            // equal.
            return Price == other.Price &&
                   Type == other.Type;
        }

        public override int GetHashCode()
        {
            // With Price 10 and Type cast to 1: 10*397 = 3970, and 3970 ^ 1 = 3971.
            var hashCode = Price;
            hashCode = (hashCode * 397) ^ (int) Type;
            return hashCode;
        }
    }
}
