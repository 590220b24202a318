/*
 * Keeps a count for each PowerUpType and writes the counts under "powerups" as a JSON object of
 * enum name to count. SetPowerUpCount is the main write path. For a known type it raises a delta
 * event, stores the count, then raises the count, property and SetValue notifications. For a new
 * type it adds the entry and reports an AddProperty operation. Init and Clone write through
 * SetPowerUpCount, while Merge writes only new types that way and assigns existing counts
 * directly, without events.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Model.PowerUps;
using Boomlagoon.JSON;
using CalveVel.Profile;

namespace CalveVel.Profile
{
    public class PowerUpsComponent : ProfileComponentBase, ISerializableComponent
    {
        /// <summary>
        /// Raised only when the count of an already known type changes, never on the first add.
        /// </summary>
        public override event Action<IProfileComponent, string, int> OnDeltaPropertyChanged;

        private event Action<IProfileComponent, string, object> _propertyChanged;

        public event Action<ISerializableComponent, Operation> SerializablePropertyChanged;
        
        public event Action<PowerUpType> PowerUpAdded;

        public event Action<PowerUpType, int> PowerUpCountChanged;

        /// <summary>
        /// Maps each power-up type to its count. A missing type reads as 0.
        /// </summary>
        private Dictionary<PowerUpType, int> _powerUps;

        public PowerUpsComponent()
        {
            _powerUps = new Dictionary<PowerUpType, int>();
        }

        #region Serializable

        public override bool Serialize => true;

        public string SerializableName => "powerups";

        public object SerializeObject
        {
            get
            {
                JSONObject obj = new JSONObject();
                foreach (var powerUp in _powerUps)
                {
                    obj.Add(powerUp.Key.ToString(), powerUp.Value);
                }
                return obj;
            }
        }

        public override void Init(JSONObject profileObj) 
        {
            if (profileObj.ContainsKey(SerializableName))
            {
                var json = profileObj.GetObject(SerializableName);
                foreach (var powerUp in json)
                {
                    // The enum name is parsed ignoring case. An unknown name makes Enum.Parse
                    // throw, and nothing here catches it.
                    var id = (PowerUpType)Enum.Parse(typeof(PowerUpType), powerUp.Key, true);
                    // The stored number is truncated toward zero, so 2.9 becomes 2.
                    int count = (int) powerUp.Value.Number;
                    // Writing through SetPowerUpCount means loading raises the same events as a
                    // normal change.
                    SetPowerUpCount(id, count);
                }
            }
        }

        public void SetPowerUpCount(PowerUpType type, int count)
        {
            if (Contains(type))
            {
                // Any type other than Fire or Rainbow reports its delta under "powerups.Bomb".
                string key = "powerups.Bomb";
                if (type == PowerUpType.Fire)
                {
                    key = "powerups.Fire";
                }
                else if (type == PowerUpType.Rainbow)
                {
                    key = "powerups.Rainbow";
                }
                // The delta is taken before the overwrite. An old count of 3 with a new count of 5
                // gives +2, and a new count of 1 gives -2.
                int delta = count - _powerUps[type];
                OnDeltaPropertyChanged?.Invoke(this, key, delta);
                _powerUps[type] = count;
                PowerUpCountChanged?.Invoke(type, count);
                _propertyChanged?.Invoke(this, type.ToString(), count);
                SerializablePropertyChanged?.Invoke(this, new Operation(String.Format("{0}.{1}",SerializableName, type), count, OperationType.SetValue));
            }
            else
            {
                _powerUps.Add(type, count);
                PowerUpAdded?.Invoke(type);
                PowerUpCountChanged?.Invoke(type, count);
                _propertyChanged?.Invoke(this, type.ToString(), count);
                // The add operation carries the type itself, not its count, under the bare section
                // name.
                SerializablePropertyChanged?.Invoke(this, new Operation(String.Format("{0}", SerializableName), type, OperationType.AddProperty));
            }
        }

        public int GetPowerUpCount(PowerUpType type)
        {
            // An unseen type reads as 0 and is not added to the dictionary.
            if (Contains(type))
            {
                return _powerUps[type];
            }

            return 0;
        }

        public bool Contains(PowerUpType powerUpType)
        {
            return _powerUps.ContainsKey(powerUpType);
        }

        #endregion

        /// <summary>
        /// Produces the same content as SerializeObject.
        /// </summary>
        public override void ToJSON(JSONObject obj)
        {
            JSONObject powerUpObj = new JSONObject();
            foreach (var powerUp in _powerUps)
            {
                powerUpObj.Add(powerUp.Key.ToString(), powerUp.Value);
            }
            obj.Add(SerializableName, powerUpObj);
        }

        public override ProfileComponentBase Clone()
        {
            var clone = new PowerUpsComponent();

            foreach (var pair in _powerUps)
            {
                // The events fire on the new instance, which has no subscribers yet.
                clone.SetPowerUpCount(pair.Key, pair.Value);
            }
			
            return clone;
        }

        public override void Merge(ProfileComponentBase other, bool force)
        {
            PowerUpsComponent com = other as PowerUpsComponent;
            if (com != null)
            {
                foreach (var powerUp in com._powerUps)
                {
                    if (Contains(powerUp.Key))
                    {
                        // The other part's value is taken when it is larger or when force is set;
                        // otherwise the own value is kept.
                        if (_powerUps[powerUp.Key] < powerUp.Value || force)
                        {
                            _powerUps[powerUp.Key] = powerUp.Value;
                        }
                    }
                    else
                    {
                        // A type this component lacks is added through SetPowerUpCount, so its add
                        // events do fire.
                        SetPowerUpCount(powerUp.Key, powerUp.Value);
                    }
                }
            }
        }

        public override void AddPropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            // Removing first keeps the same action from being subscribed twice.
            _propertyChanged -= action;
            _propertyChanged += action;
        }

        public override void RemovePropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            _propertyChanged -= action;
        }
    }
}
