/*
 * Keeps timed items, each an id with an expiry time, keyed by id, and reports changes to the
 * profile in batches. Any add, expiry change or removal only sets a dirty flag. On the next
 * UpdateServerTime global event, the whole item list is sent as one SetValue operation under
 * "temporaryitem" and the flag is cleared. Several changes between events therefore produce a
 * single operation. Items are stored as a JSON array of objects with "id" and "expiretime" text,
 * which is parsed back with DateTime.TryParse.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.GlobalEvents;
using Boomlagoon.JSON;
using CalveVel.Helpers.Singleton;

namespace CalveVel.Profile
{
    /// <summary>
    /// Holds one timed item. Its owner passes a callback that the ExpireTime setter invokes, which
    /// is how expiry changes reach the component's dirty flag.
    /// </summary>
    public class TimerItemData
    {
        private string _IdTemporaryItem = string.Empty;
        private DateTime _expiretime;

        private Action _onChange;

        public TimerItemData(Action onChange)
        {
            _onChange = onChange;
        }

        public string IDItem
        {
            get { return _IdTemporaryItem; }
        }

        public DateTime ExpireTime
        {
            get { return _expiretime; }
            set
            {
                _expiretime = value;
                if (_onChange != null)
                    _onChange();
            }
        }

        /// <summary>
        /// Missing keys leave the id empty and the expiry at its default. Unlike the ExpireTime
        /// setter, neither Init overload raises the change callback.
        /// </summary>
        public void Init(JSONObject data)
        {
            if (data.ContainsKey("id"))
            {
                _IdTemporaryItem = data.GetString("id");
            }
            if (data.ContainsKey("expiretime"))
            {
                _expiretime = GetTimeFromString(data.GetString("expiretime"));
            }
        }

        public void Init(string id, DateTime expiretime)
        {
            _IdTemporaryItem = id;
            _expiretime = expiretime;
        }

        /// <summary>
        /// For matching ids the later expiry wins, so 10:00 against 12:00 keeps 12:00. The field is
        /// set directly, so the change callback is not raised. A different id only logs an error
        /// and keeps this item's values.
        /// </summary>
        public void Merge(TimerItemData otherData)
        {
            if (IDItem.Equals(otherData.IDItem))
            {
                bool needUpdate = false;
                if (_expiretime < otherData._expiretime)
                {
                    needUpdate = true;
                }

                if (needUpdate)
                {
                    _expiretime = otherData._expiretime;
                }
            }
            else
            {
                UnityEngine.Debug.LogError("error merg temporary item " + otherData.IDItem);
            }
        }

        public JSONObject GetData
        {
            get
            {
                JSONObject obj = new JSONObject();
                obj.Add("id", IDItem);
                // DateTime.ToString() writes the current culture's general format without
                // fractions of a second. GetTimeFromString reads it back with the current culture.
                obj.Add("expiretime", ExpireTime.ToString());

                return obj;
            }
        }

        /// <summary>
        /// Unparseable text yields DateTime.MinValue instead of throwing.
        /// </summary>
        private DateTime GetTimeFromString(string str)
        {
            DateTime timeResult;
            if (!DateTime.TryParse(str, out timeResult))
            {
                timeResult = DateTime.MinValue;
            }

            return timeResult;
        }
    }

    public class TimerItemsComponent : ProfileComponentBase, ISerializableComponent
    {
        private Dictionary<string, TimerItemData> _temporaryItems = new Dictionary<string, TimerItemData>();

        /// <summary>
        /// Set by OnChangeValue and cleared by OnSecondUpdate once the operation has been raised.
        /// </summary>
        private bool _needSynchComponent = false;

        private class SecondUpdateListener
        {
            private readonly WeakReference _owner;

            public SecondUpdateListener(TimerItemsComponent owner)
            {
                _owner = new WeakReference(owner);
            }

            public void Handle(BubbleBirds5.GlobalEvents.GE_Common.UpdateServerTime e)
            {
                TimerItemsComponent owner = _owner.Target as TimerItemsComponent;
                if (owner != null)
                    owner.OnSecondUpdate(e);
                else
                    GEvents.RemoveListener<BubbleBirds5.GlobalEvents.GE_Common.UpdateServerTime>(Handle);
            }
        }

        public TimerItemsComponent()
        {
            // The global listener holds this instance only weakly, and removes itself on the first
            // tick after the instance is collected.
            GEvents.AddListener<BubbleBirds5.GlobalEvents.GE_Common.UpdateServerTime>(new SecondUpdateListener(this).Handle);
        }

        public TimerItemData GetDataTemporaryItem(string id)
        {
            if (_temporaryItems.ContainsKey(id))
                return _temporaryItems[id];
            return null;
        }

        /// <summary>
        /// Returns the live dictionary, so edits made through it do not set the dirty flag.
        /// </summary>
        public Dictionary<string, TimerItemData> AllTemporaryItems
        {
            get { return _temporaryItems; }
        }

        /// <summary>
        /// A new key is initialized without the callback, so OnChangeValue is called explicitly. An
        /// existing key goes through the ExpireTime setter, which calls it. Either way, the item
        /// held in the dictionary is returned.
        /// </summary>
        public TimerItemData AddTemporaryItem(string key, DateTime timeExpired)
        {
            TimerItemData newItem = null;

            if (!_temporaryItems.ContainsKey(key))
            {
                newItem = new TimerItemData(OnChangeValue);
                newItem.Init(key, timeExpired);
                _temporaryItems.Add(key, newItem);
                OnChangeValue();
            }
            else
            {
                newItem = _temporaryItems[key];
                newItem.ExpireTime = timeExpired;
            }

            return newItem;
        }

        /// <summary>
        /// The flag is set even when the key was absent, so a sync still follows on the next event.
        /// </summary>
        public void RemoveTemporaryItem(string key)
        {
            if (_temporaryItems.ContainsKey(key))
                _temporaryItems.Remove(key);

            OnChangeValue();
        }

        /// <summary>
        /// With no pending changes this does nothing, so quiet ticks send nothing. The flag is
        /// cleared before raising the event. The operation carries the full SerializeObject array
        /// rather than only the item that changed.
        /// </summary>
        private void OnSecondUpdate(BubbleBirds5.GlobalEvents.GE_Common.UpdateServerTime e)
        {
            if (_needSynchComponent)
            {
                _needSynchComponent = false;

                if (SerializablePropertyChanged != null)
                {
                    SerializablePropertyChanged(this, new Operation(SerializableName, SerializeObject, OperationType.SetValue));
                }
            }
        }

        private void OnChangeValue()
        {
            _needSynchComponent = true;
        }

        /// Events declaration
        private event Action<IProfileComponent, string, object> _propertyChanged;

        public event Action<ISerializableComponent, Operation> SerializablePropertyChanged;
        //End/////////////////////////////////////////////////////////////

        public override bool Serialize
        {
            get { return true; }
        }

        public string SerializableName
        {
            get { return "temporaryitem"; }
        }

        public object SerializeObject
        {
            get
            {
                // A fresh array is built on each call from the current items.
                JSONArray json = new JSONArray();
                foreach (KeyValuePair<string, TimerItemData> temporaryitem in _temporaryItems)
                {
                    json.Add(temporaryitem.Value.GetData);
                }
                return json;
            }
        }

        public override ProfileComponentBase Clone()
        {
            TimerItemsComponent component = new TimerItemsComponent();
            component._temporaryItems = new Dictionary<string, TimerItemData>(this._temporaryItems);
            return component;
        }

        /// <summary>
        /// An item already present with the same id is replaced, and for duplicate ids in the array
        /// the last one wins. Entries lacking "id" are stored under the empty string. Loading does
        /// not set the dirty flag, so loaded data is not sent back as a sync.
        /// </summary>
        public override void Init(JSONObject profileObj)
        {
            if (profileObj.ContainsKey(SerializableName))
            {
                JSONArray mess = profileObj.GetArray(SerializableName);

                foreach (JSONValue childElementMess in mess)
                {
                    TimerItemData newItem = new TimerItemData(OnChangeValue);
                    newItem.Init(childElementMess.Obj);
                    if (_temporaryItems.ContainsKey(newItem.IDItem))
                        _temporaryItems[newItem.IDItem] = newItem;
                    else
                        _temporaryItems.Add(newItem.IDItem, newItem);
                }
            }
        }

        /// <summary>
        /// For shared ids, the later expiry wins. Ids found only in the other component are added
        /// as the same TimerItemData objects. None of this sets the dirty flag.
        /// </summary>
        public override void Merge(ProfileComponentBase other, bool force)
        {
            TimerItemsComponent otherTimerItems = other as TimerItemsComponent;
            if (otherTimerItems != null)
            {
                foreach (KeyValuePair<string, TimerItemData> item in otherTimerItems._temporaryItems)
                {
                    TimerItemData otherItem = GetDataTemporaryItem(item.Value.IDItem);
                    if (otherItem != null)
                    {
                        otherItem.Merge(item.Value);
                    }
                    else
                    {
                        _temporaryItems.Add(item.Key, item.Value);
                    }
                }
            }
        }

        public override void ToJSON(JSONObject obj)
        {
            obj.Add(SerializableName, SerializeObject as JSONArray);
        }

        /// <summary>
        /// Remove-then-add keeps one subscription per delegate.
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
    }
}
