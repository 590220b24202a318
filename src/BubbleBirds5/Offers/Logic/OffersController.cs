/*
 * Loads the offer list from Offers.json through the HTTP manager and builds each offer by
 * reflection from its type name. It binds each offer to its saved profile data, starts it, and
 * then answers lookups by id, runtime type, availability and state. Initialize shows the loading
 * indicator and starts the load. The response callback parses the JSON into _allOffers, and the
 * completion path then starts every offer, hides the indicator and runs the caller's callback
 * once. Every query reads _allOffers, so a query made before loading ends sees an empty or old
 * list.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Offers.PurchasePack.Logic;
using BubbleBirds5.Offers.StarterPack.Logic;
using Boomlagoon.JSON;
using Newtonsoft.Json;
using UnityEngine;
using CalveVel.Controller;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;
using CalveVel.Profile;

namespace BubbleBirds5.Offers.Logic
{
    public class OffersController : PermanentSingleton<OffersController>, IOffersController
    {
        private const string OFFERS = "offers";
        private const string IDOFFER = "idOffer";
        private const string TYPEOFFER = "typeOffer";
        private const string OFFERPARAMS = "offerParams";

        /// <summary>
        /// Caller's Initialize callback; it is cleared after it runs, so a later completion does
        /// not call it again.
        /// </summary>
        private Action _onCompleteInit;
        
        /// <summary>
        /// Offers built from the last parsed JSON; a parse rebuilds the list from scratch, and
        /// every query reads it.
        /// </summary>
        private List<IOffer> _allOffers = new List<IOffer>();
        
        public void Initialize(Action onComplete)
        {
            _onCompleteInit = onComplete;
            // The indicator is keyed by this class and method name, and OnEndLoadOffers hides it
            // again once loading finishes.
            var loadingController = PermanentSingleton<LoadingController>.Instance;
            loadingController.Show(nameof(OffersController), nameof(Initialize));
            LoadOffers(OnEndLoadOffers);
        }
        
        public IOffer GetOffer(string id)
        {
            // Exact string match; returns null for an unknown id, and the first match when ids
            // repeat.
            var offer = _allOffers.Find(x => x.ID.Equals(id));
            return offer;
        }

        public T GetOfferByType<T>() where T : IOffer
        {
            var needType = typeof(T);
            // Compares the exact runtime type, so an offer whose class derives from T is not
            // matched; with no match the null result is cast and returned.
            var offer = _allOffers.Find(x => x.GetType().Equals(needType));
            return (T) offer;
        }

        public List<T> GetOffersByType<T>() where T : IOffer
        {
            var listOffers = new List<T>();
            var needType = typeof(T);
            // Same exact-type rule as GetOfferByType; with no match the result is an empty list,
            // not null.
            var offers = _allOffers.FindAll(x => x.GetType().Equals(needType));
            foreach (var offer in offers)
            {
                listOffers.Add((T) offer);
            }
            
            return listOffers;
        }

        public bool IsAvaliableOffer(string id)
        {
            var offer = GetOffer(id);
            
            // An unknown id counts as unavailable instead of failing.
            return offer != null && offer.IsAvaliable;
        }

        public bool IsExistAvaliableOffers()
        {
            var isExist = false;
            foreach (var offer in _allOffers)
            {
                if (offer.IsAvaliable)
                {
                    isExist = true;
                    break;
                }
            }

            return isExist;
        }

        public bool IsExistActiveOffers()
        {
            var isExist = false;
            foreach (var offer in _allOffers)
            {
                // Only the Started state is checked here; unlike GetActiveOffers, availability is
                // ignored.
                if (offer.State == OfferState.Started)
                {
                    isExist = true;
                    break;
                }
            }

            return isExist;
        }

        public List<IOffer> GetActiveOffers()
        {
            var listActiveOffers = new List<IOffer>();
            foreach (var offer in _allOffers)
            {
                // Both conditions are required, so a started offer that is not available is left
                // out.
                if (offer.IsAvaliable && offer.State == OfferState.Started)
                {
                    listActiveOffers.Add(offer);
                }
            }

            return listActiveOffers;
        }

        public void TestStartOffer(string id, string idGroup)
        {
            // Every offer is stopped first so only the chosen one runs. An id of any other type is
            // logged, and the offers stay stopped.
            StopOffers();
            var offer = GetOffer(id);
            if (offer is StarterPackOffer)
            {
                // A starter pack marks the shop as not payable; a purchase pack below marks it
                // payable.
                PermanentSingleton<ShopManager>.Instance.SetPayble(false);
                var starterOffer = offer as StarterPackOffer;
                starterOffer.TestStartOffer(idGroup);
            }
            else if (offer is PurchasePackOffer)
            {
                PermanentSingleton<ShopManager>.Instance.SetPayble(true);
                var purchaseOffer = offer as PurchasePackOffer;
                purchaseOffer.TestStartOffer(idGroup);
            }
            else
            {
                Debug.LogErrorFormat("No find offer {0}", id);
            }
        }

        public void StopOffers()
        {
            foreach (var offer in _allOffers)
            {
                (offer as OfferBase).TestStopOffer();
            }
        }
        
        private void LoadOffers(Action onComplete)
        {
            // onComplete is passed with the request; LoadResponseCallback expects it back as
            // ClientRequestObject.
            PermanentSingleton<XSFHttpManager>.Instance.
                GetFileAsString("Offers.json", LoadResponseCallback, onComplete);
        }

        private void OnEndLoadOffers()
        {
            // Offers start before the caller is notified, so its callback already sees started
            // offers.
            StartOffers();

            PermanentSingleton<LoadingController>.Instance.
                Hide(nameof(OffersController), nameof(OnEndLoadOffers));

            if (_onCompleteInit != null)
            {
                _onCompleteInit.Invoke();
                _onCompleteInit = null;
            }
        }

        private void LoadResponseCallback(HttpResult httpResult)
        {
            var onCompleteInit = httpResult.ClientRequestObject as Action;
            
            if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK)
            {
                // A parse exception is only logged. The list keeps whatever offers were added
                // before the throw, and completion still runs below.
                try
                {
                    CreateOffersFromJSON(httpResult.ResponseString);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }

            // Runs for every response state, so a failed download still finishes initialization,
            // with the list unchanged.
            if (onCompleteInit != null)
            {
                onCompleteInit.Invoke();
            }
        }

        private void CreateOffersFromJSON(string json)
        {
            // Cleared first so a reload replaces the list instead of appending; a missing offers
            // key leaves the list empty.
            _allOffers.Clear();
            var jsonObject = JSONObject.Parse(json);
            if (jsonObject.ContainsKey(OFFERS))
            {
                var jsonArrayOffers = jsonObject.GetArray(OFFERS); 
                foreach (var item in jsonArrayOffers)
                {
                    var jsonOffer = item.Obj;

                    var offer = CreateOfferFromJson(jsonOffer);
                    
                    // Entries that fail to build come back null and are skipped.
                    if (offer != null)
                    {
                        _allOffers.Add(offer);
                    }
                }
            }
        }

        private IOffer CreateOfferFromJson(JSONObject objOfferParams)
        {
            // Missing keys leave an empty id or type and null params; params are read only when a
            // type key is present.
            var id = string.Empty;
            var typeOfferParams = string.Empty;
            
            JSONObject offerParams = null;
            
            if (objOfferParams.ContainsKey(IDOFFER))
            {
                id = objOfferParams.GetString(IDOFFER);
            }
            
            if (objOfferParams.ContainsKey(TYPEOFFER))
            {
                typeOfferParams = objOfferParams.GetString(TYPEOFFER);
                if (objOfferParams.ContainsKey(OFFERPARAMS))
                {
                    offerParams = objOfferParams.GetObject(OFFERPARAMS);
                }
            }

            return CreateOffer(id, typeOfferParams, offerParams);
        }

        private IOffer CreateOffer(string id, string typeOfferParams, JSONObject offerParams)
        {
            // Type.GetType resolves a namespace-qualified name only in the calling assembly or
            // mscorlib; other types need an assembly-qualified name. An unknown name logs and
            // skips the entry.
            var typeOffer = Type.GetType(typeOfferParams);
            if (typeOffer == null)
            {
                Debug.LogError("Error create offer. No Type: "+typeOfferParams);
                return null;
            }
            
            // Needs a parameterless constructor, or it throws into the catch in
            // LoadResponseCallback. A type that is not an IOffer yields null and is skipped.
            var offer = Activator.CreateInstance(typeOffer) as IOffer;
            if (offer == null)
            {
                Debug.LogError("Error create offer. This type is not offer: "+typeOfferParams);
                return null;
            }

            // Saved state is looked up in the current profile by offer id. When none exists, the
            // offer creates empty data, which is added to the profile's offers component.
            var offersComponent = PermanentSingleton<BubbleBirds5.Controller.ProfileController>.Instance.Current.Offers;
            var offerData = offersComponent.GetOfferData(id);
            if (offerData == null)
            {
                offerData = offer.CreateEmptyData(id);
                offersComponent.AddOfferData(offerData);
            }
            
            // SetData runs before Init, so the offer already holds its data when it receives the
            // id and params.
            offer.SetData(offerData);
            offer.Init(id,offerParams);
            
            return offer;
        }

        private void StartOffers()
        {
            // Runs once per load, after every parsed offer exists.
            foreach (var offer in _allOffers)
            {
                offer.StartOffer();
            }
        }
    }
}
