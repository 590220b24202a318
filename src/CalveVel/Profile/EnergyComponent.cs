/*
 * Stores a player's energy count, the maximum energy, the time energy was last recorded and the
 * refill interval, and converts them to and from a JSON object under the "energy" key. The count
 * is changed through Value, which notifies both property-change listeners and serialization
 * listeners. The other fields change only through the two Init overloads or Clone, and neither
 * raises notifications. ToJSON and SerializeObject build the same four-key object that Init reads
 * back.
 */
using System;
using Boomlagoon.JSON;
using CalveVel.Helpers.XSF;

namespace CalveVel.Profile
{
    #region EnergyComponent

    public class EnergyComponent : ProfileComponentBase, ISerializableComponent
    {
        /// <summary>
        /// Current energy count; assign through Value so that subscribers are notified.
        /// </summary>
        private int _value;

        public EnergyComponent()
        {

        }

        #region IProfileComponent

        private event Action<IProfileComponent, string, object> _propertyChanged;
        public event Action<ISerializableComponent, Operation> SerializablePropertyChanged;

        //energy time 
        private TimeSpan _energyRefillSpan = new TimeSpan(0,0,1,0);
        /// <summary>
        /// Replaced by Init(int, TimeSpan) or by the "max" key when a profile is loaded.
        /// </summary>
        private int _maximumEnergy = 5; //the default number if no record founds

        //actual energy time
        private DateTime _lastEnergyTime = new DateTime(2000, 1, 1); //год, месяц, день
        /// <summary>
        /// Unlike Value, setting this raises no notification.
        /// </summary>
        public DateTime LastEnergyTime
        {
            get { return _lastEnergyTime; }
            set { _lastEnergyTime = value; }
        }

        public int Value
        {
            get { return _value; }
            // Both notifications fire on every assignment, even when the value does not change,
            // and the serialization path is "energy.value".
            set
            {
                _value = value;
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, "value", _value);
                }
                if (SerializablePropertyChanged != null)
                {
                    SerializablePropertyChanged(this, new Operation(String.Format("{0}.value", SerializableName), _value, OperationType.SetValue));
                }
            }
        }

        public override bool Serialize
        {
            get { return true;}
        }

        public string SerializableName
        {
            get { return "energy"; }
        }

        /// <summary>
        /// Builds the same object as ToJSON. The refill span uses TimeSpan.ToString, so one minute
        /// becomes "00:01:00", which Init later reads back with TimeSpan.Parse.
        /// </summary>
        public object SerializeObject
        {
            get
            {
                JSONObject energyObj = new JSONObject
                {
                    {"max", _maximumEnergy},
                    {"value", Value},
                    {"time", XSFFormater.ToISO8601String(_lastEnergyTime)},
                    {"refill", _energyRefillSpan.ToString()}
                };
                return energyObj;
            }
        }

        /// <summary>
        /// Sets the limits only; the count and time are left unchanged and no events fire.
        /// </summary>
        public void Init(int maximumEnergy, TimeSpan refillEnergySpan)
        {
            _maximumEnergy = maximumEnergy;
            _energyRefillSpan = refillEnergySpan;
        }
        /// <summary>
        /// Each key is optional, and a missing key keeps the current field value. "value" is
        /// assigned through the property, so loading raises both notifications.
        /// </summary>
        public override void Init(JSONObject profileObj)
        {
            if (profileObj.ContainsKey(SerializableName))
            {
                JSONObject componentObj = profileObj.GetObject(SerializableName);
                if (componentObj.ContainsKey("max"))
                {
                    _maximumEnergy = (int)componentObj.GetNumber("max");
                }

                if (componentObj.ContainsKey("value"))
                {
                    Value = (int) componentObj.GetNumber("value");
                }

                if (componentObj.ContainsKey("time"))
                {
                    // ISO 8601 is tried first and general DateTime parsing second; if both fail,
                    // the previous time is kept.
                    try
                    {

                    _lastEnergyTime = XSFFormater.ParseISO8601String(componentObj.GetString("time"));
                    }
                    catch (Exception)
                    {
                        DateTime result;
                        if (DateTime.TryParse(componentObj.GetString("time"),out result))
                        {
                            _lastEnergyTime = result;
                        }
                    }
                }

                if (componentObj.ContainsKey("refill"))
                {
                    // TimeSpan.Parse throws on a malformed string, and nothing here catches it.
                    _energyRefillSpan = TimeSpan.Parse( componentObj.GetString("refill") );
                }
            }
        }

        public override void ToJSON(JSONObject obj)
        {
            JSONObject energyObj = new JSONObject
                {
                    {"max", _maximumEnergy},
                    {"value", Value},
                    {"time", XSFFormater.ToISO8601String(_lastEnergyTime)},
                    {"refill", _energyRefillSpan.ToString()}
                };
            obj.Add(SerializableName, energyObj);
        }

        /// <summary>
        /// The copy has no subscribers yet, so setting Value on it notifies no one. Event
        /// subscriptions are not copied.
        /// </summary>
        public override ProfileComponentBase Clone()
        {
            var copy =  new EnergyComponent();
            copy.Value = Value;
            copy._maximumEnergy = _maximumEnergy;
            copy._lastEnergyTime = LastEnergyTime;
            copy._energyRefillSpan = _energyRefillSpan;
            return copy;
        }

        public override void Merge(ProfileComponentBase other, bool force)
        {
            
        }

        /// <summary>
        /// Removing before adding means a handler is registered at most once, because removing a
        /// delegate that is not present has no effect.
        /// </summary>
        public override void AddPropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            _propertyChanged -= action;
            _propertyChanged += action;
        }

        public override void RemovePropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            _propertyChanged -= action;
        }

        #endregion
    }
    #endregion
}
