/*
 * Board element for a single-cell cage of a given color. Each new cage gets a fresh GUID as its
 * ID, its Color setter announces every assignment through PropertyChanged, and clones keep the
 * original ID, so a copy and its source share it.
 */
using System;
using Boomlagoon.JSON;
using BubbleBirds5.Model.Game.Birds;

namespace BubbleBirds5.Model.Game
{
    public class BirdCage : GameBoardElementBase
    {
        #region vars

        protected Color _color;

        #endregion
        public BirdCage()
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
                // Fires on every assignment, even when the color is unchanged, passing the
                // reflected Color property and the new value.
                if (PropertyChanged != null) PropertyChanged(this, GetType().GetProperty("Color"), Color);
            }
        }

        #endregion
      
        #region public methods
        
        public static BirdCage Create(Color color, GameBoardPoint center)
        {
            var bird = new BirdCage();
            bird.Center = center;
            // Cages made by Create are always one cell.
            bird.Size = ElementSize.x1;
            bird.Color = color;
            return bird;
        }

        public override void Init(JSONObject obj)
        {
            base.Init(obj);
            // Assigning through the property notifies subscribers; a missing or unknown color
            // makes Enum.Parse throw.
            Color = (Color) Enum.Parse(typeof(Color), obj.GetString("Color"));
        }

        public override JSONObject ToJSON()
        {
            var json = base.ToJSON();
            json.Add("Color", Color.ToString());
            return json;
        }

        public override IGameBoardElement Clone()
        {
            // The new cage has no subscribers yet, so setting Color here raises nothing; its fresh
            // GUID is then replaced by the source ID.
            var birdCage = new BirdCage();
            birdCage.Color = Color;
            birdCage.Size = Size;
            birdCage.Center = Center;
            birdCage.ID = ID;
            return birdCage;
        }

        public override IGameBoardElement Clone(GameBoardPoint newCoordinates)
        {
            var birdCage = new BirdCage();
            birdCage.Color = Color;
            birdCage.Size = Size;
            birdCage.Center = newCoordinates;
            birdCage.ID = ID;
            return birdCage;
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;
            var other = obj as BirdCage;
            if (other == null) return false;
            return Equals(other);
        }

        protected bool Equals(BirdCage other)
        {
            return other.Color == Color;
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            // Folds the color into the base hash the same way Animal folds in its type.
            hashCode = (hashCode * 397) ^ (int) Color;

            return hashCode;
        }

        #endregion


    }
}
