/*
 * Describes one permanent bonus as a type plus an integer parameter, with a localized name and
 * description looked up by type. Instances come from JSON through Parse, from the public
 * constructor or from Clone. Type and PermParam can be set only inside the class, so an instance
 * does not change after creation. Two instances are equal when both fields match, and the hash
 * combines the same two fields.
 */
using Boomlagoon.JSON;

namespace BubbleBirds5.Model.Permanents
{
    public class Permanent
    {
        #region Properties

        public PermanentType Type { get; private set; }
        public int PermParam { get; private set; }
        
        /// <summary>
        /// For the four known types the localization key equals the type name; any other value
        /// yields plain text that includes the type.
        /// </summary>
        public string Name
        {
            get
            {
                switch (Type)
                {
                    case PermanentType.UnlimLives:
                        return I2.Loc.ScriptLocalization.Get("UnlimLives");
                    case PermanentType.SuperBird:
                        return I2.Loc.ScriptLocalization.Get("SuperBird");
                    case PermanentType.ExtendAimer:
                        return I2.Loc.ScriptLocalization.Get("ExtendAimer");
                    case PermanentType.NoAds:
                        return I2.Loc.ScriptLocalization.Get("NoAds");
                    default:
                        return "Unknown type = " + Type;
                }
            }
        }

        /// <summary>
        /// Uses the same lookup with a _description suffix on the key.
        /// </summary>
        public string Desciption
        {
            get
            {
                switch (Type)
                {
                    case PermanentType.UnlimLives:
                        return I2.Loc.ScriptLocalization.Get("UnlimLives_description");
                    case PermanentType.SuperBird:
                        return I2.Loc.ScriptLocalization.Get("SuperBird_description");
                    case PermanentType.ExtendAimer:
                        return I2.Loc.ScriptLocalization.Get("ExtendAimer_description");
                    case PermanentType.NoAds:
                        return I2.Loc.ScriptLocalization.Get("NoAds_description");
                    default:
                        return "Unknown type = " + Type;
                }
            }
        }

        #endregion


        #region SerializeMethods

        /// <summary>
        /// Парсит Permanent
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static Permanent Parse(string str)
        {
            return Parse(JSONObject.Parse(str));
        }
        
        /// <summary>
        /// Парсит Permanent
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Permanent Parse(JSONObject obj)
        {
            var permanent = new Permanent();
            // The id string must match a PermanentType name exactly; Enum.Parse throws on an
            // unknown name, so one bad entry stops the parse.
            permanent.Type = (PermanentType) System.Enum.Parse(typeof(PermanentType), obj.GetString("id"));
            // The cast truncates toward zero, so 2.9 becomes 2.
            permanent.PermParam = (int) obj.GetNumber("param");

            return permanent;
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
            var obj = new JSONObject();
            // Writes the keys Type and Param, with the enum name as text.
            obj.Add("Type", Type.ToString());
            obj.Add("Param", PermParam);

            return obj;
        }

        #endregion


        #region Ctors

        /// <summary>
        /// Used by Parse and Clone, which set the properties afterwards.
        /// </summary>
        Permanent()
        {
        }

        public Permanent(PermanentType type, int param = 0)
        {
            Type = type;
            PermParam = param;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Copies both fields; since the class holds only these two values, the copy is equal to
        /// the original.
        /// </summary>
        public Permanent Clone()
        {
            var cloned = new Permanent();
            cloned.Type = this.Type;
            cloned.PermParam = this.PermParam;
            return cloned;
        }

        /// <summary>
        /// Assumes other is not null; the public overload checks that before calling.
        /// </summary>
        protected bool Equals(Permanent other)
        {
            return Type == other.Type && PermParam == other.PermParam;
        }

        public override bool Equals(object obj)
        {
            var other = obj as Permanent;
            if (other == null)
                return false;
            return Equals(other);
        }

        public override int GetHashCode()
        {
            // Example: PermParam 3 and a type whose enum value is 2 give 3*397 = 1191, and 1191 ^
            // 2 = 1189. The unchecked block lets large parameters wrap instead of throwing.
            unchecked
            {
                int result = PermParam;
                result = (result*397) ^ (int) Type;
                return result;
            }
        }

        #endregion
    }
}
