/*
 * Describes a power-up by its type and exposes its localized name, description, tutorial resource
 * path and two prices. The prices live in two static dictionaries that all instances share, keyed
 * by type. Parse with parcePrice set records the in-game and out-of-game price the first time it
 * sees a type, and every instance of that type then reads those prices, falling back to 10 when
 * none was recorded. ToJSON writes the same keys that price parsing reads.
 */
using System.Collections.Generic;
using Boomlagoon.JSON;

namespace BubbleBirds5.Model.PowerUps
{
    /// <summary>
    /// Класс описывает PowerUp
    /// </summary>
    public class PowerUp
    {
        #region Const

        /// <summary>
        /// Price used for any type that is absent from the price tables.
        /// </summary>
        private const int DEFAULT_PRICE = 10;

        #endregion

        

        #region Static

        /// <summary>
        /// Filled only by Parse with parcePrice; entries are never replaced, so later parses of a
        /// type keep the first prices.
        /// </summary>
        static Dictionary<PowerUpType, int> _inGamePrices = new Dictionary<PowerUpType, int>();
        static Dictionary<PowerUpType, int> _outGamePrices = new Dictionary<PowerUpType, int>();

        #endregion


        #region Properties

        public int InGamePrice
        {
            get { return !_inGamePrices.ContainsKey(Type) ? DEFAULT_PRICE : _inGamePrices[Type]; }
        }

        public int OutGamePrice
        {
            get { return !_outGamePrices.ContainsKey(Type) ? DEFAULT_PRICE : _outGamePrices[Type]; }
        }

        public PowerUpType Type { get; private set; }

        public string Name
        {
            get
            {
                switch (Type)
                {
                case PowerUpType.Bomb:
                    return I2.Loc.ScriptLocalization.Get("PowerUp/Bomb");
                case PowerUpType.Fire:
                    return I2.Loc.ScriptLocalization.Get("PowerUp/Fire");
                case PowerUpType.Rainbow:
                    return I2.Loc.ScriptLocalization.Get("PowerUp/Rainbow");
                default:
                    // Unknown types fall back to a fixed placeholder instead of a localized
                    // string.
                    return "ololo";
                }
            }
        }

        public string Desciption
        {
            get
            {
                switch (Type)
                {
                    case PowerUpType.Bomb:
                        return I2.Loc.ScriptLocalization.Get("PowerUp/Bomb_Desciption");
                    case PowerUpType.Fire:
                        return I2.Loc.ScriptLocalization.Get("PowerUp/Fire_Desciption");
                    case PowerUpType.Rainbow:
                        return I2.Loc.ScriptLocalization.Get("PowerUp/Rainbow_Desciption");
                    default:
                        return "Lorem Ipsum is simply dummy text of the printing and typesetting industry.";
                }
            }
        }

        /// <summary>
        /// Resource path of the tutorial for the type; empty for types without one.
        /// </summary>
        public string PathLoadTutorial
        {
            get
            {
                switch (Type)
                {
                case PowerUpType.Bomb:
                    return "Tutorial/Tutorial_07";
                case PowerUpType.Fire:
                    return "Tutorial/Tutorial_09";
                case PowerUpType.Rainbow:
                    return "Tutorial/Tutorial_04";
                default:
                    return string.Empty;
                }
            }
        }
        #endregion


        #region SerializeMethods

        /// <summary>
        /// Парсит PowerUp
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static PowerUp Parse(string str)
        {
            // Calls the overload without parcePrice, so any prices in this text are ignored.
            return Parse(JSONObject.Parse(str));
        }

        /// <summary>
        /// Парсит PowerUp
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static PowerUp Parse(JSONObject obj, bool parcePrice = false)
        {
            // The Type string must match a PowerUpType name exactly; Enum.Parse throws otherwise.
            var type = (PowerUpType) System.Enum.Parse(typeof(PowerUpType), obj.GetString("Type"));

            if (parcePrice)
            {
                    // A type already present keeps its price. For example, two entries for the
                    // same type priced 5 and then 8 leave 5.
                    if (!_inGamePrices.ContainsKey(type))
                    {
                    _inGamePrices.Add(type, (int)obj.GetNumber("InGame"));
                }
                
                    if (!_outGamePrices.ContainsKey(type))
                {
                    _outGamePrices.Add(type, (int)obj.GetNumber("OutGame"));
                }
            }

            // The new instance holds only the type; its prices come from the static tables
            // whenever they are read.
            var powerUp = new PowerUp(type);

            return powerUp;
        }

        /// <summary>
        /// Перегрузка ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return ToJSON().ToString();
        }

        /// <summary>
        /// Сериализует данные в JSON
        /// </summary>
        /// <returns></returns>
        public JSONObject ToJSON()
        {
            // Writes the current effective prices, so a type without recorded prices is written
            // with 10 for both.
            var obj = new JSONObject();
            obj.Add("Type", Type.ToString());
            obj.Add("InGame", InGamePrice);
            obj.Add("OutGame", OutGamePrice);

            return obj;
        }

        #endregion


        #region Ctors

        PowerUp()
        {
        }

        public PowerUp(PowerUpType type)
        {
            Type = type;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Copies only the type; the prices follow from the shared tables.
        /// </summary>
        public PowerUp Clone()
        {
            var cloned = new PowerUp();
            cloned.Type = this.Type;
            return cloned;
        }

        /// <summary>
        /// Prices are looked up by Type, so two instances with the same type always compare equal;
        /// other must not be null.
        /// </summary>
        protected bool Equals(PowerUp other)
        {
            return InGamePrice == other.InGamePrice && OutGamePrice == other.OutGamePrice && Type == other.Type;
        }

        public override bool Equals(object obj)
        {
            var other = obj as PowerUp;
            if (other == null)
                return false;
            return Equals(other);
        }

        public override int GetHashCode()
        {
            // Example with both prices at 10 and a type whose enum value is 0: 10*397 = 3970, 3970
            // ^ 10 = 3976, 3976*397 = 1578472, and ^ 0 leaves 1578472.
            unchecked
            {
                int result = InGamePrice;
                result = (result*397) ^ OutGamePrice;
                result = (result*397) ^ (int) Type;
                return result;
            }
        }

        #endregion
    }
}
