/*
 * Keeps a count per boost type for a player profile, read from and written to a JSON object under
 * the "boosts" key. UseBoost and AddBoost read the current count with GetBoostCount, which gives
 * zero for absent types, and write the new count back through SetBoostCount. SetBoostCount updates
 * the dictionary and then notifies listeners: BoostAdded on the first insert of a type,
 * BoostCountChanged on every write, the private property-change delegates, and
 * SerializablePropertyChanged with an Operation describing the write. Clone rebuilds counts
 * through SetBoostCount, while Merge can also overwrite entries in place.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using BubbleBirds5.Model.Boosts;

namespace CalveVel.Profile
{
    public class BoostsComponent : ProfileComponentBase, ISerializableComponent
    {
        public override event Action<IProfileComponent, string, int> OnDeltaPropertyChanged;
        /// <summary>
        /// Private backing delegate, subscribed only through AddPropertyChangeAction and
        /// RemovePropertyChangeAction.
        /// </summary>
        event Action<IProfileComponent, string, object> _propertyChanged;
        public event Action<ISerializableComponent, Operation> SerializablePropertyChanged;

        public event Action<GameBoostType> BoostAdded;
        public event Action<GameBoostType, int> BoostCountChanged;

        #region ISerializableComponent Support
        public override bool Serialize { get { return true; } }

        /// <summary>
        /// Counts keyed by boost type; a type missing here reads as zero through GetBoostCount.
        /// </summary>
        private Dictionary<GameBoostType, int> _boosts;

        public string SerializableName
        {
            get { return "boosts"; }
        }

        public object SerializeObject
        {
            get
            {
                JSONObject result = new JSONObject();

                foreach (KeyValuePair<GameBoostType, int> keyPair in _boosts)
                {
                    // The key is the enum name, for example "BossHP", which Init parses back
                    // case-insensitively.
                    result.Add(keyPair.Key.ToString(), (JSONValue)keyPair.Value);
                }

                return result;
            }
        }
        #endregion

        public BoostsComponent()
        {
            _boosts = new Dictionary<GameBoostType, int>();
        }

        public override void Init(JSONObject profileObj)
        {
            // Without the key the dictionary stays empty. Entries go through SetBoostCount, so
            // listeners already attached get add events during loading.
            if (profileObj.ContainsKey(SerializableName))
            {
                JSONObject obj = profileObj.GetObject(SerializableName);

                foreach (KeyValuePair<string, JSONValue> pair in obj)
                {
                    // Each entry is handled on its own. A key that Enum.Parse rejects throws, is
                    // caught below and is dropped, while the other entries still load.
                    try
                    {
                        GameBoostType type = (GameBoostType)Enum.Parse(typeof(GameBoostType), pair.Key, true);

                        // Number is a double, and the cast truncates toward zero, so 2.9 becomes
                        // 2.
                        int value = (int)pair.Value.Number;

                        SetBoostCount(type, value);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public void UseBoost(GameBoostType type)
        {
            int count = GetBoostCount(type);

            // At zero, or for an absent type (GetBoostCount gives 0), nothing is written, so this
            // never creates an entry or goes below zero.
            if (count > 0)
            {
                SetBoostCount(type, count - 1);
            }
        }

        public void AddBoost(GameBoostType type, int count)
        {
            int oldCount = GetBoostCount(type);

            // Zero or negative amounts are ignored, so AddBoost never lowers a count. With 3
            // stored and count 2, the new value is 5.
            if (count > 0)
            {
                SetBoostCount(type, count + oldCount);
            }
        }

        public void SetBoostCount(GameBoostType type, int count)
        {
            if (Contains(type))
            {
                // This is the key reported to delta listeners. BossHP and ComboPowerUps get their
                // own key, and every other type is reported under "boosts.ExtraMoves".
                string key = "boosts.ExtraMoves";

                switch (type)
                {
                    case GameBoostType.BossHP:
                        key = "boosts.BossHP";
                        break;
                    case GameBoostType.ComboPowerUps:
                        key = "boosts.ComboPowerUps";
                        break;
                    default:
                        break;
                }

                // The delta is taken before the overwrite. With 5 stored and count 3, listeners
                // get -2.
                int delta = count - _boosts[type];
                _boosts[type] = count;

                if (OnDeltaPropertyChanged != null)
                {
                    OnDeltaPropertyChanged(this, key, delta);
                }

                if(BoostCountChanged != null)
                {
                    BoostCountChanged(type, count);
                }

                if (_propertyChanged != null)
                {
                    _propertyChanged(this, type.ToString(), count);
                }

                if (SerializablePropertyChanged != null)
                {
                    // The path is "boosts.<TypeName>", for example "boosts.BossHP", and it carries
                    // the new count.
                    SerializablePropertyChanged(this, new Operation(string.Format("{0}.{1}", SerializableName, type), count, OperationType.SetValue));
                }
            }
            else
            {
                // First write for a type: OnDeltaPropertyChanged is not raised on this branch, so
                // delta listeners never see the starting count.
                _boosts.Add(type, count);

                if(BoostAdded != null)
                {
                    BoostAdded(type);
                }

                if (BoostCountChanged != null)
                {
                    BoostCountChanged(type, count);
                }

                if (_propertyChanged != null)
                {
                    _propertyChanged(this, type.ToString(), count);
                }

                if (SerializablePropertyChanged != null)
                {
                    // The AddProperty operation uses the bare "boosts" path and carries the type,
                    // not the count, as its value.
                    SerializablePropertyChanged(this, new Operation(string.Format("{0}", SerializableName), type, OperationType.AddProperty));
                }
            }
        }

        public int GetBoostCount(GameBoostType type)
        {
            if (Contains(type))
            {
                return _boosts[type];
            }

            return 0;
        }

        public bool Contains(GameBoostType type)
        {
            return _boosts.ContainsKey(type);
        }

        /// <summary>
        /// Builds the same shape as SerializeObject and attaches it under "boosts", the form Init
        /// reads.
        /// </summary>
        public override void ToJSON(JSONObject obj)
        {
            JSONObject result = new JSONObject();

            foreach (KeyValuePair<GameBoostType, int> keyPair in _boosts)
            {
                result.Add(keyPair.Key.ToString(), (JSONValue)keyPair.Value);
            }

            obj.Add(SerializableName, result);
        }

        public override ProfileComponentBase Clone()
        {
            // The fresh instance has no subscribers yet, so the SetBoostCount calls below fire
            // into empty events.
            BoostsComponent clone = new BoostsComponent();

            foreach (KeyValuePair<GameBoostType, int> keyPair in _boosts)
            {
                clone.SetBoostCount(keyPair.Key, keyPair.Value);
            }

            return clone;
        }

        /// <summary>
        /// Existing entries take the other value directly when it is larger or when forced, and
        /// raise no events. Only types missing here are added through SetBoostCount.
        /// </summary>
        public override void Merge(ProfileComponentBase other, bool force)
        {
            BoostsComponent otherDice = other as BoostsComponent;

            if (otherDice != null)
            {
                foreach(KeyValuePair<GameBoostType, int> pair in otherDice._boosts)
                {
                    if (Contains(pair.Key))
                    {
                        // With force set, a smaller value still wins: 5 here and 2 in other gives
                        // 2.
                        if((_boosts[pair.Key] < pair.Value) || force)
                        {
                            _boosts[pair.Key] = pair.Value;
                        }
                    }
                    else
                    {
                        SetBoostCount(pair.Key, pair.Value);
                    }
                }
            }
        }

        public override void AddPropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            // Removing first keeps a delegate from being subscribed twice when it is added
            // repeatedly.
            _propertyChanged -= action;
            _propertyChanged += action;
        }

        public override void RemovePropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            _propertyChanged -= action;
        }
    }
}
