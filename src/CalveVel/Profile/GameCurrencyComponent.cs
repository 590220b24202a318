/*
 * Holds a named set of game currencies and serializes them as one JSON object under "currencies",
 * where each key is a currency name. The component subscribes to each stored currency's
 * ValueChanged event. Only changes to "goldCoins" are forwarded as delta, property-change and
 * serialization notifications. Adding a currency whose name already exists copies its value into
 * the stored instance, so names stay unique. Init, Clone and Merge all add currencies through
 * AddGameCurrency, so they get the same subscription and duplicate handling.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using BubbleBirds5.Logger;
using CalveVel.Model.Currency;
using CalveVel.Helpers.Singleton;
using Melteria.Logger.Logic.LogProvider;

namespace CalveVel.Profile
{
    #region GameCurrencyComponent

    public class GameCurrencyComponent : ProfileComponentBase, ISerializableComponent
    {
        /// <summary>
        /// At most one entry per Name, because additions go through AddGameCurrency.
        /// </summary>
        private readonly List<GameCurrency> _currencies;
        private readonly CustomLogProvider _logger;

        public GameCurrencyComponent()
        {
            // The logger comes from a process-wide singleton at construction time and is used by
            // Merge.
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
            _currencies = new List<GameCurrency>();
        }

        public override event Action<IProfileComponent, string, int> OnDeltaPropertyChanged;

        #region IProfileComponent

        private event Action<IProfileComponent, string, object> _propertyChanged;
        public event Action<ISerializableComponent, Operation> SerializablePropertyChanged;
        public event Action<GameCurrency> GameCurrencyAdded;

        public override bool Serialize
        {
            get { return true; }
        }

        public string SerializableName
        {
            get { return "currencies"; }
        }

        /// <summary>
        /// Each currency writes its own entry into a single shared object, producing the same
        /// contents as ToJSON.
        /// </summary>
        public object SerializeObject
        {
            get
            {
                JSONObject obj = new JSONObject();
                var n = _currencies.Count;
                for (var i = 0; i < n; i++)
                {
                    _currencies[i].AddToJSON(obj);
                }

                return obj;
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// When the name already exists, only the value is copied: the passed instance is not
        /// stored or subscribed, and GameCurrencyAdded is not raised.
        /// </summary>
        public void AddGameCurrency(GameCurrency gameCurrency)
        {
            var comp = _currencies.Find(x => x.Name == gameCurrency.Name);
            if (comp != null)
            {
                comp.Value = gameCurrency.Value;
                return;
            }
            gameCurrency.ValueChanged += GameCurrencyOnValueChanged;
            _currencies.Add(gameCurrency);
           
            if(GameCurrencyAdded!=null)
                GameCurrencyAdded(gameCurrency);
        }

        /// <summary>
        /// Changes to any currency other than "goldCoins" stop here. The delta is cast to int,
        /// which truncates toward zero, so 2.7 gives 2 and -1.5 gives -1. Listeners receive the new
        /// value f, not the delta.
        /// </summary>
        private void GameCurrencyOnValueChanged(GameCurrency gameCurrency, float f, float delta)
        {
            if(gameCurrency.Name!="goldCoins")
                return;

            int index = _currencies.FindIndex(x => x.Name == gameCurrency.Name);
            if (index >= 0)
            {
                if(OnDeltaPropertyChanged!=null)
                    OnDeltaPropertyChanged(this, "currencies.goldCoins", (int) delta);
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, gameCurrency.Name, f);
                }
                if (SerializablePropertyChanged != null)
                {
                    SerializablePropertyChanged(this, new Operation(string.Format("{0}.{1}", SerializableName, gameCurrency.Name), f, OperationType.SetValue));
                }
            }
        }

        /// <summary>
        /// Matches by name, not by reference, and unsubscribes the stored instance before removing
        /// it.
        /// </summary>
        public void RemoveGameCurrency(GameCurrency gameCurrency)
        {
            var comp = _currencies.Find(x => x.Name == gameCurrency.Name);
            if (comp != null)
            {
                comp.ValueChanged -= GameCurrencyOnValueChanged;
                _currencies.Remove(comp);
            }
        }

        public GameCurrency GetCurrency(string name)
        {
            return _currencies.Find(x => x.Name == name);
        }

        /// <summary>
        /// An unknown name is ignored; no currency is created.
        /// </summary>
        public void SetCurrencyValue(string currencyName, int value)
        { 
            var currency = _currencies.Find(x => x.Name == currencyName);
            if (currency != null)
            {
                currency.Value = value;
            }  
        }

        /// <summary>
        /// Each key under "currencies" becomes a currency with that key's number as its value. A
        /// name already present only has its value updated.
        /// </summary>
        public override void Init(JSONObject profileObj)
        {
            if (profileObj.ContainsKey(SerializableName))
            {
                JSONObject componentObj = profileObj.GetObject(SerializableName);
                foreach (KeyValuePair<string, JSONValue> pair in componentObj)
                {
                    var curr = new GameCurrency(pair.Key) {Value = (float) pair.Value.Number};
                    AddGameCurrency(curr);
                }
            }
        }

        public override void ToJSON(JSONObject obj)
        {
            JSONObject currencyObj = new JSONObject();
            var n = _currencies.Count;
            for (var i = 0; i < n; i ++)
            {
                _currencies[i].AddToJSON(currencyObj);
            }
            obj.Add(SerializableName, currencyObj);
        }

        /// <summary>
        /// Clones are added one at a time, so the copy subscribes to its own instances and has no
        /// outside listeners.
        /// </summary>
        public override ProfileComponentBase Clone()
        {
            var copy = new GameCurrencyComponent();
            var n = _currencies.Count;
            for (var i = 0; i < n; i++)
            {
                copy.AddGameCurrency(_currencies[i].Clone());
            }
            return copy;
        }

        /// <summary>
        /// For a shared name, the larger value wins unless force is set. For example, ours 10 and
        /// theirs 7 stays 10 without force and becomes 7 with force. Names found only in the other
        /// component are added as clones, and names found only here are kept. The log shows our
        /// value before the merge.
        /// </summary>
        public override void Merge(ProfileComponentBase other, bool force)
        {
            var otherGameCurrencyComponent = other as GameCurrencyComponent;
            if (otherGameCurrencyComponent != null)
            {
                var n = otherGameCurrencyComponent._currencies.Count;
                for (var i = 0; i < n; i++)
                {
                    var otherCurr = otherGameCurrencyComponent._currencies[i];
                    var ourCurr = GetCurrency(otherCurr.Name);
                    if (ourCurr != null)
                    {
                        _logger.LogFormat(this,"Merging currency component ({0}): {1}",force, ourCurr.Value);
                        if(ourCurr.Value < otherCurr.Value || force )
                            ourCurr.Value = otherCurr.Value;
                    }  
                    else
                    {
                        AddGameCurrency(otherCurr.Clone());
                    }
                }
            }
        }

        /// <summary>
        /// Remove-then-add keeps a handler registered at most once.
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
