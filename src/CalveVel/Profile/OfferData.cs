/*
 * Wraps a single offer: an id plus a type-specific data object. The data is stored in JSON
 * together with its runtime type name, so ParseData can rebuild the right class by reflection.
 * OfferData registers its own OnChangeData as the data's change callback, and each change is
 * reported through the events manager as an OfferChange carrying the data's full JSON.
 * SetEventsManager must run before any change is made, because OnChangeData calls the manager
 * without a null check. Merge only combines offers whose ids are equal.
 */
using Boomlagoon.JSON;
using BubbleBirds5.Events;
using System;
using UnityEngine;

namespace CalveVel.Profile
{
    public class OfferData
    {
        #region Private Field
        private const string OFFER_ID = "offerId";
        private const string OFFER_DATA_TYPE = "offerDataType";
        private const string OFFER_DATA = "offerData";

        private string _idOffer = string.Empty;
        /// <summary>
        /// Clone leaves this empty. ToJSON takes the type name from the data object itself, not
        /// from this field.
        /// </summary>
        private string _typeDataOffer = string.Empty;

        private ISpecificOfferDataBase _specificOfferData;
        private EventsManager<OfferEvent> _eventsManager;
        #endregion

        #region Public Properties
        public string IdOffer
        {
            get
            {
                return _idOffer;
            }
        }

        public ISpecificOfferDataBase SpecificOfferData => _specificOfferData;
        #endregion

        #region Public Method
        /// <summary>
        /// Leaves the specific data null until ParseData or Clone fills it.
        /// </summary>
        public OfferData()
        {

        }

        public OfferData(string id, ISpecificOfferDataBase specificData)
        {
            _idOffer = id;
            // Type.ToString gives the namespace-qualified name, for example
            // CalveVel.Profile.BuyExtraMovesData, which ParseData later passes to Type.GetType.
            _typeDataOffer = specificData.GetType().ToString();
            _specificOfferData = specificData;
            // This registration is what turns property changes in the data into offer events.
            _specificOfferData.SetChangeItemCallback(OnChangeData);
        }

        public void SetEventsManager(EventsManager<OfferEvent> eventsManager)
        {
            _eventsManager = eventsManager;
            if (_specificOfferData != null)
            {
                // Forwarded so that the data object holds the same manager.
                _specificOfferData.SetEventsManager(eventsManager);
            }
        }

        public OfferData Clone()
        {
            OfferData result = new OfferData();
            result._idOffer = this._idOffer;
            // The clone does not register its own OnChangeData; the callback it carries is
            // whatever the data's Clone copied, which for BuyExtraMovesData is this instance's.
            result._specificOfferData = this._specificOfferData.Clone();
            result._eventsManager = this._eventsManager;
            return result;
        }

        public void Merge(OfferData otherData)
        {
            // Ids are compared exactly, case-sensitive; this throws if either side has no specific
            // data.
            if (IdOffer.Equals(otherData.IdOffer))
            {
                SpecificOfferData.Merge(otherData.SpecificOfferData);
            }
            else
            {
                Debug.LogError("Error!! Don`t Merg different data!!");
            }
        }

        public void ParseData(JSONObject obj)
        {
            if (obj.ContainsKey(OFFER_ID))
            {
                _idOffer = obj.GetString(OFFER_ID);
            }
            if (obj.ContainsKey(OFFER_DATA_TYPE))
            {
                _typeDataOffer = obj.GetString(OFFER_DATA_TYPE);
                // Type.GetType returns null when the name cannot be resolved. A name without an
                // assembly is only looked up in the calling assembly and mscorlib.
                var Ty = Type.GetType(_typeDataOffer);
                if (Ty != null)
                {
                    // The type needs a public parameterless constructor. If the created object is
                    // not an ISpecificOfferDataBase, it is dropped and the earlier data is kept.
                    var temp = Activator.CreateInstance(Ty);
                    if (temp is ISpecificOfferDataBase)
                    {
                        _specificOfferData = temp as ISpecificOfferDataBase;
                        if (obj.ContainsKey(OFFER_DATA))
                        {
                            JSONObject offerDataObj = obj.GetObject(OFFER_DATA);
                            // When GetObject yields null, the value is read as a string and
                            // rewritten into JSON below.
                            if (offerDataObj == null)
                            {
                                string rawString = obj[OFFER_DATA].Str;
                                if (rawString != null)
                                {
                                    // "u'" must be replaced before the single quotes:
                                    // {u'isStarted': True} becomes {"isStarted': True}, then
                                    // {"isStarted": True}, then {"isStarted": true}.
                                    rawString = rawString.Replace("u'","\"");
                                    rawString = rawString.Replace("'", "\"");
                                    rawString = rawString.Replace("False", "false");
                                    rawString = rawString.Replace("True", "true");

                                    offerDataObj = JSONObject.Parse(rawString);
                                }
                               
                            }
                           
                            if(offerDataObj != null)
                            {
                                _specificOfferData.ParseData(offerDataObj);
                            }
                            else
                            {
                                Debug.LogErrorFormat("Error parse offer data {0}", _idOffer);
                            }
                        }
                        // Registered after parsing, and also when there is no offerData key, so
                        // the fresh instance still reports its changes.
                        _specificOfferData.SetChangeItemCallback(OnChangeData);
                    }
                }
                else
                {
                    // For an unknown type the exception is only logged, and the previous data
                    // object stays in place.
                    Debug.LogException(new Exception(string.Format("Unable to parse type data {0}", _typeDataOffer)));
                }
            }
        }

        public JSONObject ToJSON()
        {
            JSONObject obj = new JSONObject();
            obj.Add(OFFER_ID, IdOffer);
            if (_specificOfferData != null)
            {
                // The type name is taken from the live object, so a round trip through ParseData
                // recreates the same class.
                obj.Add(OFFER_DATA_TYPE, _specificOfferData.GetType().ToString());
                obj.Add(OFFER_DATA, _specificOfferData.ToJSON());
            }
            else
            {
                // Without data only the id is written, and a later ParseData of this JSON leaves
                // the data null.
                Debug.LogError("Error!!! No exist offer data for " + IdOffer);
            }
            return obj;
        }

        private void OnChangeData()
        {
            // The whole data JSON is sent, not only the field that changed.
            _eventsManager.Report(this,
                            new OfferChange()
                            {
                                serializedPropertyName = OFFER_DATA,
                                val = _specificOfferData.ToJSON()
                            });
        }
        #endregion


    }
}
