/*
 * Represents one limited-time offer: its id, when it was last shown and when its effect expires.
 * It serializes to a flat JSON object with three keys. Each setter fires notifications only when
 * the value actually changes, and every notification carries the whole offer re-serialized.
 * FakeLastShowTime is a second timestamp that LastShowTime resets and TimeCallback moves, and
 * ShouldBeShown reports whether the two differ.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;

namespace CalveVel.Profile
{
    #region Single limited offer

    public sealed class LimitedOfferProfileComponent : ProfileComponentBase, ISerializableComponent
    {
        /// <summary>
        /// LimitedOffersProfileComponent creates one offer for each id listed here; currently there
        /// is one.
        /// </summary>
        public static readonly string[] LimitedOfferIds =
        {
            "unlimitedlives"
        };

        /// <summary>
        /// These keys are shared by ToJSON and ParseJsonVariable, so renaming one changes both
        /// writing and reading.
        /// </summary>
        private const string ID_KEY = "id";
        private const string LAST_SHOW_TIME_KEY = "lastshowtime";
        public const string EXPIRED_EFFECT_TIME_KEY = "expiredeffecttime";

        #region Fields

        private string _id;
        private DateTime _lastShowTime;
        private DateTime _expiredEffectTime;

        #endregion

        #region Events

        /// <summary>
        /// Static, so a single subscriber list covers every offer instance; it is raised from
        /// TimeCallback.
        /// </summary>
        public static event Action<LimitedOfferProfileComponent, DateTime> OnTimeCallback;

        #endregion

        #region Public

        public string Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    FireEvents(ID_KEY, _id);
                }
            }
        }

        /// <summary>
        /// Also resets FakeLastShowTime to the same value, so ShouldBeShown becomes false until
        /// TimeCallback moves it again.
        /// </summary>
        public DateTime LastShowTime
        {
            get { return _lastShowTime; }
            set
            {
                if (_lastShowTime != value)
                {
                    _lastShowTime = value;
                    FakeLastShowTime = _lastShowTime;
                    FireEvents(LAST_SHOW_TIME_KEY, _lastShowTime);
                }
            }
        }

        public DateTime ExpiredEffectTime
        {
            get
            {
                return _expiredEffectTime;
            }
            set
            {
                if (_expiredEffectTime != value)
                {
                    _expiredEffectTime = value;
                    FireEvents(EXPIRED_EFFECT_TIME_KEY, _expiredEffectTime);
                }
            }
        }

        public DateTime FakeLastShowTime { get; set; }

        /// <summary>
        /// True only after FakeLastShowTime has been set to something other than LastShowTime, for
        /// example by TimeCallback with a new time.
        /// </summary>
        public bool ShouldBeShown
        {
            get
            {
                return this.FakeLastShowTime != this.LastShowTime;
            }
        }

        #endregion




        #region IProfileComponent

        private event Action<IProfileComponent, string, object> _propertyChanged;

        public override string Name
        {
            get { return Id; }
        }

        /// <summary>
        /// Reads the offer's own flat object, not a wrapper keyed by SerializableName. Unknown keys
        /// are ignored, and recognized keys go through the setters, so loading can fire
        /// notifications.
        /// </summary>
        public override void Init(JSONObject profileObj)
        {
            foreach (KeyValuePair<string, JSONValue> pair in profileObj)
            {
                ParseJsonVariable(pair);
            }
        }

        /// <summary>
        /// Times are written with DateTime.ToString and read back with DateTime.TryParse in
        /// GetTimeFromString.
        /// </summary>
        public override void ToJSON(JSONObject obj)
        {
            obj.Add(ID_KEY, Id);
            obj.Add(LAST_SHOW_TIME_KEY, _lastShowTime.ToString());
            obj.Add(EXPIRED_EFFECT_TIME_KEY, ExpiredEffectTime.ToString());
        }

        /// <summary>
        /// Initializing through the setters makes FakeLastShowTime equal LastShowTime in the copy,
        /// so the copy's ShouldBeShown is false.
        /// </summary>
        public override ProfileComponentBase Clone()
        {
            return new LimitedOfferProfileComponent
            {
                Id = Id,
                LastShowTime = LastShowTime,
                ExpiredEffectTime = ExpiredEffectTime
            };
        }

        /// <summary>
        /// Keeps the later of each timestamp. Id is not merged, and force has no effect here.
        /// </summary>
        public override void Merge(ProfileComponentBase other, bool force)
        {
            var offer = other as LimitedOfferProfileComponent;
            if (offer != null)
            {
                if (offer.LastShowTime > LastShowTime)
                {
                    LastShowTime = offer.LastShowTime;
                }

                if (offer.ExpiredEffectTime > ExpiredEffectTime)
                {
                    ExpiredEffectTime = offer.ExpiredEffectTime;
                }
            }
        }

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

        #region ISerializable

        public event Action<ISerializableComponent, Operation> SerializablePropertyChanged;

        public string SerializableName
        {
            get
            {
                return "limitedoffers";
            }
        }

        public object SerializeObject
        {
            get
            {
                JSONObject obj = new JSONObject();
                ToJSON(obj);
                return obj;
            }
        }

        #endregion

        #region Support

        private void ParseJsonVariable(KeyValuePair<string, JSONValue> jsonVariable)
        {
            switch (jsonVariable.Key)
            {
                case ID_KEY:
                    Id = (string)jsonVariable.Value.Str;
                    break;
                case LAST_SHOW_TIME_KEY:
                    LastShowTime = GetTimeFromString((string)jsonVariable.Value.Str);
                    break;
                case EXPIRED_EFFECT_TIME_KEY:
                    ExpiredEffectTime = GetTimeFromString((string)jsonVariable.Value.Str);
                    break;
            }
        }

        /// <summary>
        /// keyPostfix and value are not used. The whole offer is published under the fixed path
        /// "limitedoffers.0", whichever offer fires.
        /// </summary>
        private void FireEvents(string keyPostfix, object value)
        {
            var key = "limitedoffers.0";
            var obj = new JSONObject();
            this.ToJSON(obj);
            
            if (_propertyChanged != null)
            {
                _propertyChanged(this, key, obj);
            }
            if (SerializablePropertyChanged != null)
            {
                SerializablePropertyChanged(this, new Operation(key, obj, OperationType.SetValue));
            }
        }

        /// <summary>
        /// Setting FakeLastShowTime makes ShouldBeShown true whenever the time differs from
        /// LastShowTime. Static subscribers are notified afterwards.
        /// </summary>
        public void TimeCallback(DateTime dateTime, object obj)
        {
            this.FakeLastShowTime = dateTime;

            if (OnTimeCallback != null)
            {
                OnTimeCallback(this, dateTime);
            }
        }

        /// <summary>
        /// Unparseable text yields DateTime.MinValue instead of throwing.
        /// </summary>
        private static DateTime GetTimeFromString(string str)
        {
            DateTime resultTime;
            if (!DateTime.TryParse(str, out resultTime))
            {
                resultTime = DateTime.MinValue;
            }

            return resultTime;
        }

        #endregion
    }

    #endregion
}
