/*
 * Bird element distinguished by color. Create gives it a fresh GUID, a color and a row and column
 * position; the Color setter notifies subscribers only on a real change, while Init loads the
 * color straight into the field without notifying.
 */
using System;
using Boomlagoon.JSON;

namespace BubbleBirds5.Model.Game.Birds
{
    public class ColorBird : Bird
    {
        #region vars
        
        private Color _birdColor;

        #endregion
        
        public ColorBird()
        {
        }
        #region props

        public override event Action<IGameBoardElement, System.Reflection.PropertyInfo, object> PropertyChanged;

        public Color Color
        {
            get { return _birdColor; }
            set
            {
                // Skipping equal values means assigning the current color raises no event.
                if (_birdColor != value)
                {
                    _birdColor = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, GetType().GetProperty("Color"), _birdColor);
                }
            }
        }

        #endregion

        #region public methods
        
        public static ColorBird Create(Color color, int row, int column)
        {
            var bird = new ColorBird();
            bird.ID = Guid.NewGuid().ToString();
            bird.Color = color;
            // Row and column go straight into a GameBoardPoint that becomes the center.
            bird.Center = new GameBoardPoint(row, column);
            return bird;
        }

        public override void Init(JSONObject obj)
        {
            base.Init(obj);
            // Writing the field, not the property, keeps loading from raising PropertyChanged.
            _birdColor = (Color) Enum.Parse(typeof(Color), obj.GetString("Color"));
        }

        public override IGameBoardElement Clone(GameBoardPoint newCoordinates)
        {
            // The copy keeps the color and takes the new coordinates; its ID is not set here.
            var bird = new ColorBird();
            bird.Color = this.Color;
            bird.Center = newCoordinates;
            return bird;
        }

        public override JSONObject ToJSON()
        {
            var json = base.ToJSON();
            json.Add("Color", _birdColor.ToString());
            return json;
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;
            var other = obj as ColorBird;
            if (other == null) return false;
            return Equals(other);
        }

        protected bool Equals(ColorBird other)
        {
            return Color == other.Color;
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            // Adds the color to the base hash, e.g. base 1 and color 3 give 397 ^ 3 = 398.
            hashCode = (hashCode * 397) ^ (int) Color;
            return hashCode;
        }

        #endregion
    }
}
