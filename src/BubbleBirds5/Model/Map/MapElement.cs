/*
 * Base map element with an ID and a position Number. It is written to JSON with its runtime type
 * name so that Parse can recreate the subclass through its parameterless constructor and then call
 * Init. Init also caches the number that follows a "Level " prefix in the ID. Ordering uses Number
 * only, while equality and hashing use Number and ID together.
 */
using Boomlagoon.JSON;
using System;
using System.Text;

namespace BubbleBirds5.Model.Map
{
    public class MapElement : IMapElement, IComparable
    {
        /// <summary>
        /// -1 means the ID is not a "Level N" ID or its number did not parse.
        /// </summary>
        private int _NumIdLevel = -1;
        public MapElement() { }

        public virtual int Number { get; set; }

        public virtual string ID { get; set; }

        public virtual int NumIdLevel
        {
            get { return _NumIdLevel; }
        }

        public virtual void Init(string json)

        {
            Init(JSONObject.Parse(json));
        }
        public virtual void Init(JSONObject jsonObject)
        {
            ID = jsonObject.GetString("ID");
            Number = (int)jsonObject.GetNumber("Number");

            // The prefix is six characters, so "Level 12" yields 12 and "Level x" falls back to
            // -1.
            if(ID.StartsWith("Level "))
            {
                if(!int.TryParse(ID.Substring(6),out _NumIdLevel))
                {
                    _NumIdLevel = -1;
                }
            }
            else
            {
                _NumIdLevel = -1;
            }
        }

        /// <summary>
        /// Throws ArgumentException when the type name does not resolve or the type does not
        /// implement IMapElement.
        /// </summary>
        public static IMapElement Parse(JSONObject obj)
        {
            Type type = Type.GetType(obj.GetString("Type"));
            if (type != null)
            {
                IMapElement element = Activator.CreateInstance(type) as IMapElement;
                if (element != null)
                {
                    element.Init(obj);

                    return element;
                }

            }

            throw new ArgumentException("Cannot create parse type of map element");
        }

        public virtual JSONObject ToJSON()
        {
            JSONObject obj = new JSONObject()
            {
                {"Type", GetType().FullName },
                { "ID", ID },
                {"Number" , Number }
            };

            return obj;
        }

        public override string ToString()
        {
            return ToJSON().ToString();
        }

        /// <summary>
        /// Returns the difference of the Numbers, so 3 against 5 gives -2; this element sorts
        /// before anything that is not an IMapElement.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            IMapElement element = obj as IMapElement;
            if (element != null)
            {
                return this.Number - element.Number;
            }

            return -1;
        }

        public override bool Equals(object obj)
        {
            IMapElement element = obj as IMapElement;
            if (element == null)
            {
                return false;
            }
            return this.Equals(element);
        }

        protected bool Equals(IMapElement other)
        {
            return Number == other.Number && string.Equals(ID, other.ID);
        }

        /// <summary>
        /// Multiplying by 397 spreads Number before the XOR with the ID hash; unchecked lets the
        /// product wrap instead of throwing in a checked context.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return (Number * 397) ^ (ID != null ? ID.GetHashCode() : 0);
            }

        }
    }
}
