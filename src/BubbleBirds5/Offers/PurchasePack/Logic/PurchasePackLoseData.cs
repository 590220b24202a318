/*
 * Keeps the purchase-pack offer state (active flag, losses counted, last pack id) and moves it to
 * and from a JSON object under three fixed keys. The property setters store the value and then run
 * the callback given to SetChangeItemCallback. ParseData, Merge and Clone write the fields
 * directly, so none of them runs that callback. A clone copies the values and shares the events
 * manager and the callback with the original.
 */
using BubbleBirds5.Events;
using Boomlagoon.JSON;
using System;
using UnityEngine;
using CalveVel.Profile;

namespace BubbleBirds5.Offers.PurchasePack.Logic
{
    /// <summary>
    /// Purchase pack offer state: whether the offer is active, the rounds lost since, and the pack last offered; every property set notifies the owning OfferData.
    /// </summary>
    public class PurchasePackLoseData : ISpecificOfferDataBase
    {
        #region Private Field
        /// <summary>
        /// These keys are used by both ParseData and ToJSON, so renaming one stops saved data from
        /// being read back.
        /// </summary>
        private const string KEY_IS_ACTIVE = "isActive";
        private const string KEY_COUNT_LOSE = "countLose";
        private const string KEY_ID_LAST_PACK = "idLastPack";

        EventsManager<OfferEvent> _eventsManager;
        bool _isActive;
        int _countLose;
        /// <summary>
        /// Starting empty means ToJSON writes an empty string, not null, before any pack is set.
        /// </summary>
        string _idLastPack = string.Empty;

        /// <summary>
        /// This stays null until SetChangeItemCallback is called, and until then the setters only
        /// store their value.
        /// </summary>
        Action _onChange;
        #endregion

        #region Public Properties
        public bool IsActiveOffer
        {
            get { return _isActive; }
            set { _isActive = value;
                ChangeData();
            }
        }

        public int CountLose
        {
            get { return _countLose; }
            set { _countLose = value;
                ChangeData();
            }
        }

        public string IdLastPack
        {
            get { return _idLastPack; }
            // Null is turned into an empty string, the same value the field starts with.
            set { _idLastPack = value ?? string.Empty;
                ChangeData();
            }
        }

        public void SetChangeItemCallback(Action onChange)
        {
            _onChange = onChange;
        }

        public void ParseData(JSONObject objSpecificData)
        {
            // A missing key leaves the current value as it is, so a partial object only updates
            // what it contains.
            if (objSpecificData.ContainsKey(KEY_COUNT_LOSE))
            {
                // The JSON number is cast to int, which drops any fraction; for example, 2.9
                // becomes 2.
                _countLose = (int)objSpecificData.GetNumber(KEY_COUNT_LOSE);
            }
            if (objSpecificData.ContainsKey(KEY_IS_ACTIVE))
            {
                _isActive = objSpecificData.GetBoolean(KEY_IS_ACTIVE);
            }
            if (objSpecificData.ContainsKey(KEY_ID_LAST_PACK))
            {
                _idLastPack = objSpecificData.GetString(KEY_ID_LAST_PACK);
            }
        }

        public JSONObject ToJSON()
        {
            JSONObject resultObj = new JSONObject();
            resultObj.Add(KEY_IS_ACTIVE, _isActive);
            resultObj.Add(KEY_COUNT_LOSE, _countLose);
            resultObj.Add(KEY_ID_LAST_PACK, _idLastPack);
            return resultObj;
        }

        /// <summary>
        /// The count of losses only goes up on merge; the other copy's pack and state are taken
        /// when it is active.
        /// </summary>
        public void Merge(ISpecificOfferDataBase otherData)
        {
            // Example: local count 2 with other count 5 gives 5, and local 5 with other 2 keeps 5.
            // An inactive other copy never turns this one off, and the pack id is taken only
            // together with the active flag.
            var other = otherData as PurchasePackLoseData;
            if (other != null)
            {
                if (_countLose < other._countLose)
                {
                    _countLose = other._countLose;
                }
                if (other._isActive)
                {
                    _isActive = true;
                    _idLastPack = other._idLastPack;
                }
            }
            else
            {
                // When the other object is a different offer type, this copy is left unchanged.
                Debug.LogError("Error!!! Merg different ISpecificOfferDataBase");
            }
        }

        public ISpecificOfferDataBase Clone()
        {
            PurchasePackLoseData copy = new PurchasePackLoseData();
            copy._isActive = _isActive;
            copy._countLose = _countLose;
            copy._idLastPack = _idLastPack;
            // The copy shares the same callback, so setting a property on the copy notifies the
            // same listener as the original.
            copy._eventsManager = _eventsManager;
            copy._onChange = _onChange;
            return copy;
        }

        public void SetEventsManager(EventsManager<OfferEvent> eventsManager)
        {
            _eventsManager = eventsManager;
        }

        private void ChangeData()
        {
            _onChange?.Invoke();
        }
        #endregion
    }
}
