/*
 * Profile component holding bonus-location progress (location, levels, resources, chest, energy
 * and its last time, started flag) and its JSON form under the "bonuslocation" key. Each property
 * setter raises PropertyChanged with its key and value, then SerializablePropertyChanged with a
 * fresh snapshot of the whole component as a SetValue operation. Init loads from a profile object,
 * ToJSON writes back, Clone copies, and Merge combines two copies by taking the larger values.
 */
using System;
using Boomlagoon.JSON;
using UnityEngine;
using CalveVel.Helpers.XSF;
using CalveVel.Profile;

namespace CalveVel.Profile
{
    public class BonusLocationComponent : ProfileComponentBase, ISerializableComponent
    {
        private const string KEY_LOCATION = "location";
        private const string KEY_LEVEL_CHAIN = "level_chain";
        private const string KEY_LEVEL_PLAYER = "level_player";
        private const string KEY_RESOURCES = "resources";
        private const string KEY_CHEST = "chest";
        private const string KEY_ENERGY_NUMBER = "energy_number";
        private const string KEY_ENERGY_TIME = "energy_time";
        private const string KEY_STARTED = "started";

        private int _location;
        private int _levelByChain;
        private int _levelByPlayer;
        private int _resources;
        private int _chest;
        private int _energy;
        private DateTime _lastEnergyTime;
        private bool _started;

        /// <summary>
        /// Carries a full snapshot, not just the changed field, each time any property is set.
        /// </summary>
        public event Action<ISerializableComponent, Operation> SerializablePropertyChanged;
        private event Action<IProfileComponent, string, object> PropertyChanged;

        public int Location
        {
            get { return _location; }
            set { _location = value; UpdateProperty(KEY_LOCATION, Location); }
        }

        public int LevelByChain
        {
            get { return _levelByChain; }
            set { _levelByChain = value; LogHelper.LogFormat(this, "Set LevelByChain: {0}", value); UpdateProperty(KEY_LEVEL_CHAIN, LevelByChain); }
        }

        public int LevelByPlayer
        {
            get { return _levelByPlayer; }
            set { _levelByPlayer = value; UpdateProperty(KEY_LEVEL_PLAYER, LevelByPlayer); }
        }

        public int Resources
        {
            get { return _resources; }
            set { _resources = value; UpdateProperty(KEY_RESOURCES, Resources); }
        }

        public int Chest
        {
            get { return _chest; }
            set { _chest = value; UpdateProperty(KEY_CHEST, Chest); }
        }

        public int Energy
        {
            get { return _energy; }
            set { _energy = value; UpdateProperty(KEY_ENERGY_NUMBER, Energy); }
        }

        public DateTime LastEnergyTime
        {
            get{ return _lastEnergyTime; }
            set { _lastEnergyTime = value; UpdateProperty(KEY_ENERGY_TIME, LastEnergyTime); }
        }

        public bool IsStarted
        {
            get { return _started; }
            set { _started = value; UpdateProperty(KEY_STARTED, IsStarted); }
        }

        public string SerializableName
        {
            get { return "bonuslocation"; }
        }

        /// <summary>
        /// Builds a new JSONObject on every read; LastEnergyTime is written as an ISO 8601 string,
        /// the format DeserializeJSON tries first.
        /// </summary>
        public object SerializeObject
        {
            get
            {
                JSONObject json = new JSONObject();
                json.Add(KEY_LOCATION, Location);
                json.Add(KEY_LEVEL_CHAIN, LevelByChain);
                json.Add(KEY_LEVEL_PLAYER, LevelByPlayer);
                json.Add(KEY_RESOURCES, Resources);
                json.Add(KEY_CHEST, Chest);
                json.Add(KEY_ENERGY_NUMBER, Energy);
                json.Add(KEY_ENERGY_TIME, XSFFormater.ToISO8601String(LastEnergyTime));
                json.Add(KEY_STARTED, IsStarted);
                return json;
            }
        }

        public override void Init(JSONObject profileObj)
        {
            // A profile without the key leaves every field at its current value, which for a new
            // instance is 0, DateTime.MinValue and false.
            if (profileObj.ContainsKey(this.SerializableName))
            {
                DeserializeJSON(profileObj);
            }
        }

        public override void ToJSON(JSONObject obj)
        {
            obj.Add(SerializableName, SerializeObject as JSONObject);
        }

        public override ProfileComponentBase Clone()
        {
            // Assigns the backing fields directly, so no events fire, and the new instance starts
            // with no subscribers.
            BonusLocationComponent clonePet = new BonusLocationComponent()
            {
                _location = this.Location,
                _levelByChain = this.LevelByChain,
                _levelByPlayer = this.LevelByPlayer,
                _resources = this.Resources,
                _chest = this.Chest,
                _energy = this.Energy,
                _lastEnergyTime = this.LastEnergyTime,
                _started = this.IsStarted
            };

            return clonePet;
        }

        /// <summary>
        /// Numeric progress takes the larger of the two values and IsStarted is true if either
        /// copy's is; Energy and LastEnergyTime keep this instance's values. Each assignment goes
        /// through a setter and fires both events, and the final UpdateProperty() sends one more
        /// snapshot even when other is not a BonusLocationComponent.
        /// </summary>
        public override void Merge(ProfileComponentBase other, bool force)
        {
            var otherPet = other as BonusLocationComponent;
            if (otherPet != null)
            {
                Location = Mathf.Max(this.Location, otherPet.Location);
                LevelByChain = Mathf.Max(this.LevelByChain, otherPet.LevelByChain);
                LevelByPlayer = Mathf.Max(this.LevelByPlayer, otherPet.LevelByPlayer);
                Resources = Mathf.Max(this.Resources, otherPet.Resources);
                Chest = Mathf.Max(this.Chest, otherPet.Chest);
                IsStarted = this.IsStarted || otherPet.IsStarted;
            }

            UpdateProperty();
        }

        public override void AddPropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            // Removing first means a handler added twice is still called once; removing one that
            // was never added does nothing.
            PropertyChanged -= action;
            PropertyChanged += action;
        }

        public override void RemovePropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            PropertyChanged -= action;
        }

        /// <summary>
        /// Fields are written directly so loading raises no events, except IsStarted, which goes
        /// through its setter and fires both events. Missing keys keep the current value, and
        /// numbers are cast to int, dropping any fraction, so 3.7 becomes 3.
        /// </summary>
        void DeserializeJSON(JSONObject jsonObject)
        {
            JSONObject petsJSON = jsonObject.GetObject(SerializableName);

            if (petsJSON.ContainsKey(KEY_LOCATION))
            {
                _location = (int)petsJSON.GetNumber(KEY_LOCATION);
            }

            if (petsJSON.ContainsKey(KEY_LEVEL_CHAIN))
            {
                _levelByChain = (int)petsJSON.GetNumber(KEY_LEVEL_CHAIN);
            }

            if (petsJSON.ContainsKey(KEY_LEVEL_PLAYER))
            {
                _levelByPlayer = (int)petsJSON.GetNumber(KEY_LEVEL_PLAYER);
            }

            if (petsJSON.ContainsKey(KEY_RESOURCES))
            {
                _resources = (int)petsJSON.GetNumber(KEY_RESOURCES);
            }

            if (petsJSON.ContainsKey(KEY_CHEST))
            {
                _chest = (int)petsJSON.GetNumber(KEY_CHEST);
            }

            if (petsJSON.ContainsKey(KEY_ENERGY_NUMBER))
            {
                _energy = (int)petsJSON.GetNumber(KEY_ENERGY_NUMBER);
            }

            if (petsJSON.ContainsKey(KEY_ENERGY_TIME))
            {
                // ISO 8601 is tried first; if that parse throws, DateTime.TryParse with the
                // current culture is tried, and if both fail the previous value stays.
                try
                {
                    _lastEnergyTime = XSFFormater.ParseISO8601String(petsJSON.GetString(KEY_ENERGY_TIME));
                }
                catch (Exception)
                {
                    if (DateTime.TryParse(petsJSON.GetString(KEY_ENERGY_TIME), out DateTime dt))
                    {
                        _lastEnergyTime = dt;
                    }
                }
            }
            
            if (petsJSON.ContainsKey(KEY_STARTED))
            {
                IsStarted = petsJSON.GetBoolean(KEY_STARTED);
            }
        }

        private void UpdateProperty(string name = null, object obj = null)
        {
            // PropertyChanged fires only when both a name and a value are given, so the
            // argument-less call from Merge sends just the snapshot; the boxed values passed by
            // setters are never null.
            if (name != null && obj != null)
                PropertyChanged?.Invoke(this, name, obj);

            SerializablePropertyChanged?.Invoke(this, new Operation(SerializableName, SerializeObject, OperationType.SetValue));
        }
    }
}
