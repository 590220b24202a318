/*
 * Keeps a list of offer records, each with a distinct id, and writes them as a JSON array under
 * "offers". Every offer added through AddOfferData is given this component's events manager, on
 * which the constructor listens for OfferChange. Each OfferChange makes OnChanageOffer send the
 * whole array out through SerializablePropertyChanged. Init fills the list from a profile object,
 * and Merge folds another component's offers into this one by id.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Events;
using Boomlagoon.JSON;
using UnityEngine;
using CalveVel.Profile;

namespace CalveVel.Profile
{
    public class OffersComponent : ProfileComponentBase, ISerializableComponent
    {
        private event Action<IProfileComponent, string, object> _propertyChanged;
        
        public event Action<ISerializableComponent, Operation> SerializablePropertyChanged;
        
        private List<OfferData> _offersData = new List<OfferData>();
        
        private EventsManager<OfferEvent> _offerEvents = new EventsManager<OfferEvent>();
        
        public OffersComponent()
        {
            ComponentType = this is OffersComponent ? ComponentTypeEnum.OFFERS_COMPONENT : ComponentTypeEnum.TIME_COMPONENT;
            // Attached here, so a part made fresh or loaded without an "offers" key re-serializes
            // on offer changes too.
            _offerEvents.AddListener<OfferChange>(OnChanageOffer);
        }

        public OfferData GetOfferData(string idOffer)
        {
            // Linear search by id. Returns null when no offer has that id.
            return _offersData.Find(x => x.IdOffer.Equals(idOffer));
        }

        public void AddOfferData(OfferData data)
        {
            if (data != null)
            {
                // Ids must be unique. When an id is already present, the existing entry is kept
                // and the new one is logged and dropped.
                OfferData d = _offersData.Find(x => x.IdOffer.Equals(data.IdOffer));
                if (d == null)
                {
                    // The manager is bound before the offer joins the list, so OfferChange events
                    // raised through it reach OnChanageOffer on this component.
                    data.SetEventsManager(_offerEvents);
                    _offersData.Add(data);
                }
                else
                {
                    Debug.LogError("Error!!! Add offer already exist: " + data.IdOffer);
                }
            }
            else
            {
                Debug.LogError("Error!!! Add null data offer");
            }
        }

        #region Serializable

        public override bool Serialize => true;

        public string SerializableName => "offers";

        public object SerializeObject
        {
            get
            {
                // A new array is built on every read, holding each offer's ToJSON in list order.
                JSONArray array = new JSONArray();
                foreach (var offersDatum in _offersData)
                {
                    array.Add(offersDatum.ToJSON());
                }
                return array;
            }
        }

        public override ProfileComponentBase Clone()
        {
            // The clone's constructor registers its listener on a fresh manager.
            var clone = new OffersComponent();
            foreach (var offersDatum in _offersData)
            {
                // Copies are added directly, bypassing AddOfferData, so neither the duplicate
                // check nor SetEventsManager runs for them here.
                clone._offersData.Add(offersDatum.Clone());
            }

            // The clone now shares this component's manager, which replaces the one its own
            // constructor listened on.
            clone._offerEvents = _offerEvents;
            
            return clone;
        }

        public override void Init(JSONObject profileObj) 
        {
            // Any exception is logged and not rethrown. Offers parsed before the failure stay in
            // the list.
            try
            {
                if (profileObj.ContainsKey(SerializableName))
                {
                    var offersArray = profileObj.GetArray(SerializableName);
                    if (offersArray != null)
                    {
                        // Each entry is parsed and added in order; a repeated id keeps the first
                        // entry, and an entry with a missing or unresolvable data type is skipped.
                        foreach (var jsonValue in offersArray)
                        {
                            var data = new OfferData();
                            data.ParseData(jsonValue.Obj);
                            if (data.SpecificOfferData != null)
                            {
                                AddOfferData(data);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public override void Merge(ProfileComponentBase other, bool force)
        {
            // An argument that is not an OffersComponent is ignored.
            OffersComponent com = other as OffersComponent;
            if (com != null)
            {
                foreach (var offer in com._offersData)
                {
                    OfferData data = GetOfferData(offer.IdOffer);
                    if (data != null)
                    {
                        // An offer already present by id is merged into the existing record.
                        data.Merge(offer);
                    }
                    else
                    {
                        // An offer that is not present is added as the other component's own
                        // instance, not a copy, and AddOfferData rebinds it to this component's
                        // manager.
                        AddOfferData(offer);
                    }
                }
            }
        }

        public override void ToJSON(JSONObject obj)
        {
            // Writes the same array that SerializeObject builds.
            obj.Add(SerializableName, SerializeObject as JSONArray);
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

        public void ClearComponent()
        {
            // Empties the list without raising any change event.
            _offersData.Clear();
        }

        #endregion

        private void OnChanageOffer(OfferChange data)
        {
            // Any offer change publishes the full array as a SetValue on "offers", whichever offer
            // changed.
            SerializablePropertyChanged?.Invoke(this, new Operation(SerializableName, SerializeObject, OperationType.SetValue));
        }
    }
}
