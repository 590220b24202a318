/*
 * Single-cell board element carrying a color and a power value. Both setters notify subscribers on
 * every assignment, the constructor assigns a fresh GUID, and clones copy color, power, size and
 * ID from the source, so source and copy share an ID. JSON stores the two values under "Color" and
 * "Power".
 */
using System;
using Boomlagoon.JSON;

namespace BubbleBirds5.Model.Game.Birds.Special
{
    public class BirdMedic : GameBoardElementBase
    {
        #region vars

        protected Color _color;
        /// <summary>
        /// Power is stored as given by Create or Init and takes part in equality and hashing.
        /// </summary>
        protected int _power;

        #endregion
        public BirdMedic()
        {
            ID = Guid.NewGuid().ToString();
        }

        public override event Action<IGameBoardElement, System.Reflection.PropertyInfo, object> PropertyChanged;

        #region props
        
        public Color Color
        {
            get { return _color; }
            set
            {
                _color = value;
                if (PropertyChanged != null) PropertyChanged(this, GetType().GetProperty("Color"), Color);
            }
        }

        public int Power
        {
            get { return _power; }
            set
            {
                _power = value;
                // Raised even when the value does not change.
                if (PropertyChanged != null) PropertyChanged(this, GetType().GetProperty("Power"), Power);
            }
        }

        #endregion

        #region public methods

        public static BirdMedic Create(Color color, int power, GameBoardPoint center)
        {
            var bird = new BirdMedic();
            bird.Center = center;
            bird.Size = ElementSize.x1;
            bird.Color = color;
            // Color is set before Power, but a fresh object has no subscribers, so neither
            // assignment notifies anyone.
            bird.Power = power;
            return bird;
        }

        public override void Init(JSONObject obj)
        {
            base.Init(obj);
            Color = (Color) Enum.Parse(typeof(Color), obj.GetString("Color"));
            // The JSON number is cast to int, dropping any fraction: 2.7 becomes 2.
            Power = (int) obj.GetNumber("Power");
        }

        public override JSONObject ToJSON()
        {
            var json = base.ToJSON();
            json.Add("Color", Color.ToString());
            json.Add("Power", Power);
            return json;
        }

        public override IGameBoardElement Clone()
        {
            var  medicBird = new BirdMedic();
            medicBird.Color = this.Color;
            medicBird.Power = Power;
            medicBird.Size = Size;
            medicBird.Center = Center;
            medicBird.ID = ID;

            return medicBird;
        }

        public override IGameBoardElement Clone(GameBoardPoint newCoordinates)
        {
            var medicBird = new BirdMedic();
            medicBird.Color = this.Color;
            medicBird.Power = Power;
            medicBird.Size = Size;
            medicBird.Center = newCoordinates;
            medicBird.ID = ID;

            return medicBird;
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;
            var other = obj as BirdMedic;
            if (other == null) return false;
            return Equals(other);
        }

        protected bool Equals(BirdMedic other)
        {
            // Equal only when base equality holds and both color and power match.
            return other.Color == this.Color &&
                   other.Power == Power;
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            // Addition binds tighter than XOR, so this is (hash*397) ^ (color + Power): base 1,
            // color 2 and power 3 give 397 ^ 5 = 392.
            hashCode = (hashCode * 397) ^ (int) this.Color  + Power;
            return hashCode;
        }

        #endregion
    }
}
