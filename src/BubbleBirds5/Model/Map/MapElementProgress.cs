/*
 * Base for per-element progress: a state plus the ID of the map element it belongs to. Parse reads
 * "Type", creates that type through its parameterless constructor and lets the virtual Init fill
 * it. Subclasses therefore extend Init and ToJSON together to add their own fields. Equality
 * covers only State and ID, which MapProgress relies on to skip duplicates.
 */
using System;
using System.Text;
using Boomlagoon.JSON;

namespace BubbleBirds5.Model.Map
{
    public abstract class MapElementProgress : IMapElementProgress
    {
        protected MapElementProgress()
        { }

        public abstract IMapElementProgress Clone();

        public virtual MapElementProgressState State { get; set; }

        public string MapElementID { get; protected set; }

        public static IMapElementProgress Parse(string str)
        {
            return Parse(JSONObject.Parse(str));
        }

        /// <summary>
        /// Throws a distinct error for a name that does not resolve and for a type that is not an
        /// IMapElementProgress.
        /// </summary>
        public static IMapElementProgress Parse(JSONObject obj)
        {
            Type type = Type.GetType(obj.GetString("Type"));
            if (type != null)
            {
                IMapElementProgress element = Activator.CreateInstance(type) as IMapElementProgress;
                if (element != null)
                {
                    element.Init(obj);

                    return element;
                }

                throw new ArgumentException("Cannot create mapelement progress. Type " + type + " is not IMapElementProgress");
            }

           throw new ArgumentException("Cannot create mapelement progress. Type is NULL");
        }

        public void Init(string str)
        {
            Init(JSONObject.Parse(str));
        }

        public virtual void Init(JSONObject obj)
        {
            // State is stored by enum name, as ToJSON writes it, and Enum.Parse throws on a name
            // it does not know.
            State = (MapElementProgressState)Enum.Parse(typeof(MapElementProgressState), obj.GetString("State"));
            MapElementID = obj.GetString("MapElement");
        }

        public virtual JSONObject ToJSON()
        {
            JSONObject obj = new JSONObject()
            {
                { "Type", GetType().FullName},
                { "State", State.ToString()},
                { "MapElement", MapElementID}
            };

            return obj;
        }

        public override string ToString()
        {
            return ToJSON().ToString();
        }

        public override bool Equals(object obj)
        {
            IMapElementProgress element = obj as IMapElementProgress;
            if (element == null)
            {
                return false;
            }

            return this.Equals(element);
        }

        /// <summary>
        /// Subclass fields such as stars or points are not compared, so two progress objects for
        /// one element in the same state are equal.
        /// </summary>
        protected bool Equals(IMapElementProgress other)
        {
            return State == other.State && string.Equals(MapElementID, other.MapElementID);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = ((int)State * 397) ^ (MapElementID != null ? MapElementID.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// Takes the second space-separated token: "Level 7" gives 7 and "Level x" gives -1. An ID
        /// with no space makes split[1] throw IndexOutOfRangeException.
        /// </summary>
        public virtual int GetLevelNumber()
        {
            var split = MapElementID.Split(' ');
            int num;
            if (int.TryParse(split[1], out num))
            {
                return num;
            }
            return -1;
        }
    }
}
