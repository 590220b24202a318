/*
 * Represents one tutorial step, identified by an ID and the level it belongs to. Its displayed
 * text is looked up through I2 Localization under a key derived from the ID. ToJSON writes the
 * concrete type's full name together with id and level, and the static Parse turns such an object
 * back into an instance of that type by reflection, then lets its Init read the fields.
 */
using System;
using System.Text;
using Boomlagoon.JSON;
using I2.Loc;

namespace CalveVel.Tutorial
{
    public class TutorialStrip : ITutorialStrip
    {
        private string _ID = string.Empty;
        private string _idLoc = string.Empty;

        public TutorialStrip(string id, string levelID)
        {
            ID = id;
            LevelID = levelID;
        }

        /// <summary>
        /// Parameterless constructor that Activator.CreateInstance(type, true) in Parse can reach
        /// even though it is not public.
        /// </summary>
        protected TutorialStrip() : this(string.Empty, string.Empty)
        {
        }

        #region Implementation of ITutorialStrip

        /// <summary>
        /// Setting the ID also rebuilds the localization key: spaces and plus signs are stripped
        /// and "Tutorial/" is prefixed, so "Step 1+A" gives "Tutorial/Step1A".
        /// </summary>
        public string ID
        {
            get
            {
                return _ID;
            }
            protected set
            {
                _ID = value;

                _idLoc = _ID.Replace(" ", string.Empty);
                _idLoc = _idLoc.Replace("+", string.Empty);
                _idLoc = string.Format("Tutorial/{0}", _idLoc);
            }
        }

        public string LevelID { get; protected set; }

        public string Text
        {
            get
            {
                return ScriptLocalization.Get(_idLoc);
            }
        }

        #endregion


        public static ITutorialStrip Parse(string jsonStr)
        {
            var obj = JSONObject.Parse(jsonStr);
            return Parse(obj);
        }

        public static ITutorialStrip Parse(JSONObject obj)
        {
            if (obj.ContainsKey("type"))
            {
                var typeName = obj.GetString("type");
                // Type.GetType with a name that is not assembly-qualified resolves types only in
                // the calling assembly or mscorlib. An unresolved name makes Parse return null, as
                // does a missing "type" key.
                var type = Type.GetType(typeName);
                if (type != null)
                {
                    // The cast throws if the resolved type does not implement ITutorialStrip.
                    var strip = (ITutorialStrip)Activator.CreateInstance(type, true);
                    if (strip != null)
                    {
                        strip.Init(obj);
                        return strip;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Keys that are absent leave ID or LevelID as they were, so a strip built through the
        /// protected constructor keeps empty strings.
        /// </summary>
        public virtual void Init(JSONObject obj)
        {
            if (obj.ContainsKey("id"))
            {
                ID = obj.GetString("id");
            }

            if (obj.ContainsKey("level"))
            {
                LevelID = obj.GetString("level");
            }
        }

        public virtual JSONObject ToJSON()
        {
            var obj = new JSONObject
            {
                {"type", GetType().FullName},
                {"id", ID},
                {"level", LevelID},
            };


            return obj;
        }

        /// <summary>
        /// Copies ID and LevelID into a plain TutorialStrip; a subclass keeps its own type and
        /// fields only through an override.
        /// </summary>
        public virtual ITutorialStrip Clone()
        {
            return new TutorialStrip(ID, LevelID);
        }

        public override string ToString()
        {
            return ToJSON().ToString();
        }

        public override bool Equals(object obj)
        {
            var strip = obj as ITutorialStrip;
            if (strip == null)
                return false;

            return Equals(strip);
        }

        /// <summary>
        /// Text is part of equality, so the result depends on the current localization. GetHashCode
        /// combines the same three values.
        /// </summary>
        protected virtual bool Equals(ITutorialStrip other)
        {
            return string.Equals(ID, other.ID) && string.Equals(LevelID, other.LevelID) && string.Equals(Text, other.Text);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (ID == null ? 0 : ID.GetHashCode());
                hashCode = (hashCode * 397) ^ (LevelID == null ? 0 : LevelID.GetHashCode());
                hashCode = hashCode ^ (Text == null ? 0 : Text.GetHashCode());
                return hashCode;
            }
        }
    }
}
