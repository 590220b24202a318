/*
 * A board element that holds one color. Setting the color raises PropertyChanged, and the color is
 * saved to JSON and read back as the enum's name. Create, Init and both Clone overloads assign
 * Color through the same setter. A new Flower gets a fresh GUID as its ID, while clones copy the
 * source's ID.
 */
using System;
using System.Reflection;
using Boomlagoon.JSON;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Common;
using BubbleBirds5.Model.Game.Birds;
using CalveVel.Helpers.Singleton;
using Color = BubbleBirds5.Model.Game.Birds.Color;

namespace BubbleBirds5.Model.Game
{
    public class Flower : GameBoardElementBase
    {
        public Flower()
        {
            // The object initializers in Clone run after this constructor, so they replace the
            // fresh GUID with the source's ID.
            ID = Guid.NewGuid().ToString();
        }

        #region Events

        public override event Action<IGameBoardElement, PropertyInfo, object> PropertyChanged;

        #endregion


        #region Fields

        private Color _color;

        #endregion


        #region Properties

        public Color Color
        {
            get { return _color; }
            set
            {
                // The event fires on every assignment, even when the value does not change. When
                // Create or Clone assigns a color in an initializer, there is no subscriber yet,
                // so the null check skips it.
                _color = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, GetType().GetProperty("Color"), Color);
            }
        }

        #endregion

        #region Public

        public static Flower Create(Color color, GameBoardPoint center)
        {
            return new Flower()
            {
                Center = center,
                Size = ElementSize.x1,
                Color = color
            };
        }

        public override void Init(JSONObject obj)
        {
            base.Init(obj);
            // Enum.Parse throws if the stored string is not a member name of Color. ToJSON writes
            // Color.ToString(), which produces that name.
            Color = (Color) Enum.Parse(typeof (Color), obj.GetString("Color"));
        }

        public override JSONObject ToJSON()
        {
            JSONObject obj = base.ToJSON();
            obj.Add("Color", Color.ToString());
            return obj;
        }

        public override IGameBoardElement Clone()
        {
            return new Flower()
            {
                Color = Color,
                Size = Size,
                Center = Center,
                ID = ID
            };
        }

        public override IGameBoardElement Clone(GameBoardPoint newCoordinates)
        {
            return new Flower()
            {
                Color = Color,
                Size = Size,
                Center = newCoordinates,
                ID = ID
            };
        }

        #endregion

        #region Comparer

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
                return false;

            Flower other = obj as Flower;
            return other != null && other.Color == Color;
        }

        protected bool Equals(BirdCage other)
        {
            return other.Color == Color;
        }

        public override int GetHashCode()
        {
            int res = base.GetHashCode();
            // Mixes the base hash with the color value. For example, a base hash of 1 and a color
            // value of 2 give 397 ^ 2 = 399.
            res = (res*397) ^ (int)Color;
            return res;
        }

        #endregion
    }
}
