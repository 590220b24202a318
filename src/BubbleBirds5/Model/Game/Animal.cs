/*
 * Board element for an animal whose footprint follows from its type: Turtle, Tiger and Penguin
 * take size x1, Dog, Rabbit and Lion x3, Giraffe and Panda x7. Animals are built with Create, read
 * from and written to JSON under the "Animal" key, and compared by base equality plus type.
 */
using System;
using Boomlagoon.JSON;

namespace BubbleBirds5.Model.Game
{
    public class Animal : GameBoardElementBase
    {
        public enum AnimalType
        {
            Turtle,
            Tiger,
            Penguin,
            Dog,
            Rabbit,
            Lion,
            Giraffe,
            Panda
        }
        
        public Animal()
        {
          
        }

        public AnimalType Type { get; private set; }

        public override ElementSize Size
        {
            get
            {
                switch (Type)
                {
                    case AnimalType.Turtle:
                    case AnimalType.Tiger:
                    case AnimalType.Penguin:
                        return ElementSize.x1;
                    case AnimalType.Dog:
                    case AnimalType.Rabbit:
                    case AnimalType.Lion:
                        return ElementSize.x3;
                    case AnimalType.Giraffe:
                    case AnimalType.Panda:
                        return ElementSize.x7;
                }

                // Reached only for values outside the named types, such as an integer cast to
                // AnimalType.
                return ElementSize.x1;
            }
        }

        public static Animal Create(AnimalType type, GameBoardPoint center)
        {
            var animal = new Animal();
            animal.Type = type;
            animal.Center = center;
            return animal;
        }

        public override void Init(JSONObject obj)
        {
            base.Init(obj);
            // Any failure here, including a missing or unknown "Animal" value, leaves the animal a
            // Penguin instead of stopping the load.
            try
            {
                Type = (AnimalType) Enum.Parse(typeof(AnimalType), obj.GetString("Animal"));
            }
            catch (Exception)
            {
                Type = AnimalType.Penguin;
            }
        }

        /// <summary>
        /// Both clones rebuild through Create, copying only Type and a center.
        /// </summary>
        public override IGameBoardElement Clone()
        {
            var animal = Animal.Create(Type, Center);
            return animal;
        }
        
        public override IGameBoardElement Clone(GameBoardPoint newCoordinates)
        {
            var animal = Animal.Create(Type, newCoordinates);
            return animal;
        }

        public override JSONObject ToJSON()
        {
            var json = base.ToJSON();
            json.Add("Animal", Type.ToString());
            return json;
        }

        public override bool Equals(object obj)
        {
            // Base equality is checked first, so the type comparison only separates otherwise
            // equal elements.
            if (!base.Equals(obj)) return false;
            var other = obj as Animal;
            if (other == null) return false;
            return Equals(other);
        }

        protected bool Equals(Animal other)
        {
            return Type == other.Type;
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            // Mixes the base hash with the type: base 5 and type 2 give (5*397) ^ 2 = 1985 ^ 2 =
            // 1987.
            hashCode = (hashCode * 397) ^ (int) Type;
            return hashCode;
        }
    }
}
