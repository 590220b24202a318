/*
 * Records a purchase state for each PermanentType and writes it under "permanent" as a JSON object
 * keyed by enum name. SetPurchaseStatePermanent stores the state, then raises
 * PermanentStateChanged, the property-change action and a serializable SetValue, in that order.
 * For UnlimLives it also refills energy, and for NoAds it disables ads. Init loads states through
 * UpdateStatePermanent, so loading raises no events and has none of these side effects. Clone and
 * Merge go through SetPurchaseStatePermanent and do raise them.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Permanents;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Model.Permanents;
using Boomlagoon.JSON;
using CalveVel.Helpers;
using CalveVel.Profile;

namespace CalveVel.Profile
{
    public class PermanentComponent : ProfileComponentBase, ISerializableComponent
    {
        /// <summary>
        /// Integer state codes stored per permanent type and written to JSON as they are.
        /// </summary>
        public static readonly int DefaultValue = 0;
        public static readonly int BoughtValue = 1;
        public static readonly int OfferActivatedValue = 2;
        
        public class ConvertInfoType
        {
            public PermanentType permanentType;
            public TypeReward rewardType;
            public string keySku;
            public string idPermanent;
        }
        private List<ConvertInfoType> convertData = new List<ConvertInfoType>();
        
        private event Action<IProfileComponent, string, object> _propertyChanged;
        
        public event Action<ISerializableComponent, Operation> SerializablePropertyChanged;

        public event Action<PermanentType> PermanentAdded;

        public event Action<PermanentType, int> PermanentStateChanged;
        
        /// <summary>
        /// Maps each permanent type to its state code. A type with no entry counts as not bought.
        /// </summary>
        private Dictionary<PermanentType, int> _permanents;

        public PermanentComponent()
        {
            _permanents = new Dictionary<PermanentType, int>();
        }

        #region Serializable

        public override bool Serialize => true;

        public string SerializableName => "permanent";

        public object SerializeObject
        {
            get
            {
                JSONObject obj = new JSONObject();
                foreach (var permanent in _permanents)
                {
                    obj.Add(permanent.Key.ToString(), permanent.Value);
                }
                return obj;
            }
        }

        public override void Init(JSONObject profileObj)
        {
            // Only enum names found as keys in the stored object are read. Other keys are ignored,
            // and the type "none" is skipped.
            if (profileObj.ContainsKey(SerializableName))
            {
                JSONObject json = profileObj.GetObject(SerializableName);
                foreach (var item in Enum.GetValues(typeof(PermanentType)))
                {
                    PermanentType perm = (PermanentType) item;
                    if (perm == PermanentType.none)
                    {
                        continue;
                    }

                    string val = perm.ToString();
                    if (json.ContainsKey(val))
                    {
                        // Only a stored 1 counts as bought, and any other number loads as
                        // DefaultValue. For example, {"NoAds":1,"UnlimLives":2} loads NoAds as 1
                        // and UnlimLives as 0.
                        var value = ((int) json.GetNumber(val)) == 1;
                        UpdateStatePermanent(perm, value);
                    }
                }
            }
        }
        
        /// <summary>
        /// Call when pack pap wat bought
        /// </summary>
        public void SetPurchaseStatePermanent(PermanentType type, bool isBuy)
        {
            // The state code sent with the change events matches the one UpdateStatePermanent
            // stores.
            int purchaseValue = isBuy ? BoughtValue : DefaultValue;

            UpdateStatePermanent(type, isBuy);

            // Buying UnlimLives refills energy only when a current profile exists. Passing false
            // leaves energy untouched.
            if (type == PermanentType.UnlimLives && ProfileController.Instance.Current != null)
            {
                if (isBuy)
                {
                    // Buying UnlimLives refills energy to 5 when a current profile exists; selling
                    // does not touch energy.
                    ProfileController.Instance.Current.Energy.Value = 5;
                }
            }

            PermanentStateChanged?.Invoke(type, purchaseValue);

            _propertyChanged?.Invoke(this, type.ToString(), purchaseValue);

            // The operation path joins the section name and the type, for example
            // "permanent.NoAds" with value 1.
            SerializablePropertyChanged?.Invoke(this, new Operation(string.Format("{0}.{1}",SerializableName, type), purchaseValue, OperationType.SetValue));
            
            // Ads are disabled after the events are raised. Passing false for NoAds does not
            // re-enable them.
            if (type == PermanentType.NoAds)
            {
                if (isBuy)
                {
                    ADController.Instance.DisableAds();
                }
            }
        }

        public void SetPurchaseStatePermanent(string type, bool isBuy)
        {
            // The string is mapped to a PermanentType by PermanentController before the typed
            // overload runs.
            SetPurchaseStatePermanent(PermanentController.Instance.ConvertToPermanent(type), isBuy);
        }

        private void UpdateStatePermanent(PermanentType type, bool isBuy)
        {
            // The local named price holds the state code, 1 when bought and 0 otherwise.
            int price = isBuy ? BoughtValue : DefaultValue;
            if (Contains(type))
            {
                _permanents[type] = price;
            }
            else
            {
                // The first write for a type adds its entry, and later writes overwrite it.
                _permanents.Add(type, price);
            }
        }

        /// <summary>
        /// Checking if the pack is bought
        /// </summary>
        public bool IsPurchase(PermanentType type)
        {
            // Only BoughtValue counts as purchased, so any other stored code reads as false.
            if (Contains(type))
            {
                return _permanents[type] == BoughtValue;
            }

            return false;
        }

        private bool Contains(PermanentType permanentType)
        {
            return _permanents.ContainsKey(permanentType);
        }

        #endregion
        
        public override void ToJSON(JSONObject obj)
        {
            // Produces the same content as SerializeObject.
            JSONObject permanentObj = new JSONObject();
            foreach (var permanent in _permanents)
            {
                permanentObj.Add(permanent.Key.ToString(), permanent.Value);
            }
            obj.Add(SerializableName, permanentObj);
        }

        public override ProfileComponentBase Clone()
        {
            var clone = new PermanentComponent();

            foreach (var pair in _permanents)
            {
                // Because copying goes through SetPurchaseStatePermanent, a bought UnlimLives or
                // NoAds also refills energy or disables ads during cloning. Codes other than
                // BoughtValue are copied as DefaultValue.
                clone.SetPurchaseStatePermanent(pair.Key, pair.Value == BoughtValue);
            }
			
            return clone;
        }

        public override void Merge(ProfileComponentBase other, bool force)
        {
            PermanentComponent cp = other as PermanentComponent;
            if (cp != null)
            {
                foreach (var otherPermanents in cp._permanents)
                {
                    // A type is bought if either side has it bought, so merging never downgrades
                    // an existing purchase. Every type in the other component raises events, even
                    // when its state does not change. Types present only here are left untouched.
                    SetPurchaseStatePermanent(otherPermanents.Key, IsPurchase(otherPermanents.Key) || otherPermanents.Value == BoughtValue);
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
    }
}
