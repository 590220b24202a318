/*
 * Special bird named "Zombie" carrying a start count and a zombie type, both saved to and loaded
 * from JSON. Each setter notifies subscribers on every assignment, and equality adds the start
 * count to base equality.
 */
using System;
using Boomlagoon.JSON;

namespace BubbleBirds5.Model.Game.Birds.Special
{
    public class ZombieBird : SpecialBird
    {
        private ZombieType _zombieType;
        /// <summary>
        /// New zombies start at 3 until Init or the setter changes it.
        /// </summary>
        private int _startCount = 3;

        public ZombieBird()
        {
        }

        public override event Action<IGameBoardElement, System.Reflection.PropertyInfo, object> PropertyChanged;

        public int StartCount
        {
            get { return _startCount; }
            set
            {
                _startCount = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, GetType().GetProperty("StartCount"), _startCount);
            }
        }

        public ZombieType Type
        {
            get { return _zombieType; }
            set
            {
                _zombieType = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, GetType().GetProperty("Type"), _zombieType);
            }
        }

        public override string Name => "Zombie";

        public override void Init(JSONObject obj)
        {
            base.Init(obj);
            // The JSON number is cast to int, so 2.9 loads as 2.
            StartCount = (int) obj.GetNumber("StartCount");
            try
            {
                // Only a null string falls back to Hungred; a non-null unknown name makes
                // Enum.Parse throw ArgumentException, which propagates.
                Type = (ZombieType) Enum.Parse(typeof(ZombieType), obj.GetString("ZombieType"));
            }
            catch (ArgumentNullException)
            {
                Type = ZombieType.Hungred;
            }
        }

        public override JSONObject ToJSON()
        {
            var json = base.ToJSON();
            // StartCount goes out as a double, matching how Init reads it back with GetNumber.
            json.Add("StartCount", (double) StartCount);
            json.Add("ZombieType", Type.ToString());
            return json;
        }

        /// <summary>
        /// The copy takes the new position, the start count and the zombie type.
        /// </summary>
        public override IGameBoardElement Clone(GameBoardPoint newCoordinates)
        {
            var zombie = new ZombieBird();
            zombie.Center = newCoordinates;
            // The new zombie has no subscribers, so these assignments notify nobody.
            zombie.StartCount = StartCount;
            zombie.Type = Type;
            return zombie;
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;
            var other = obj as ZombieBird;
            if (other == null) return false;
            return Equals(other);
        }

        protected bool Equals(ZombieBird other)
        {
            return other.StartCount == StartCount;
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            // Start count 3 on base hash 1 gives 397 ^ 3 = 398.
            hashCode = (hashCode * 397) ^ StartCount;
            return hashCode;
        }

        /// <summary>
        /// Hungred is the first member, so it is also the value of _zombieType before any
        /// assignment.
        /// </summary>
        public enum ZombieType
        {
            Hungred,
            Full
        }
    }
}
