/*
 * Holds the state of one buy-extra-moves offer: a started flag and a lose counter, read from and
 * written to JSON under two fixed keys. Assigning either property through its setter fires the
 * callback registered with SetChangeItemCallback. ParseData and Merge write the fields directly
 * and fire nothing. Merge keeps the larger lose count and keeps the started flag only when both
 * sides are started. Clone copies the values and shares the events manager and the callback with
 * the original.
 */
using BubbleBirds5.Events;
using Boomlagoon.JSON;
using System;
using UnityEngine;

namespace CalveVel.Profile
{
    public class BuyExtraMovesData : ISpecificOfferDataBase
    {
        #region Private Field
        /// <summary>
        /// ParseData and ToJSON both use these keys, so renaming one stops stored data from being
        /// read back.
        /// </summary>
        private const string KEY_IS_STARTED = "isStarted";
        private const string KEY_COUNT_LOSE = "countLose";

        EventsManager<OfferEvent> _eventsManager;
        bool _isStarted;
        int _countLose;

        Action _onChange;
        #endregion

        #region Public Properties
        public bool IsStarted
        {
            get
            {
                return _isStarted;
            }
            set
            {
                _isStarted = value;
                // Fires on every assignment, even when the new value equals the old one.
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
               
        public void SetChangeItemCallback(Action onChange)
        {
            _onChange = onChange;
        }

        /// <summary>
        /// A missing key leaves that field as it was. The cast to int drops any fraction, so a
        /// stored 2.9 becomes 2.
        /// </summary>
        public void ParseData(JSONObject objSpecificData)
        {
            if (objSpecificData.ContainsKey(KEY_COUNT_LOSE))
            {
                _countLose = (int)objSpecificData.GetNumber(KEY_COUNT_LOSE);
            }
            if (objSpecificData.ContainsKey(KEY_IS_STARTED))
            {
                _isStarted = objSpecificData.GetBoolean(KEY_IS_STARTED);
            }
        }

        public JSONObject ToJSON()
        {
            JSONObject resultObj = new JSONObject();
            resultObj.Add(KEY_IS_STARTED, IsStarted);
            resultObj.Add(KEY_COUNT_LOSE, CountLose);
            return resultObj;
        }

        public void Merge(ISpecificOfferDataBase otherData)
        {
            var otherDataBuyExtraMovesData = otherData as BuyExtraMovesData;
            if (otherDataBuyExtraMovesData != null)
            {
                // The lose count takes the larger of the two values, so 3 here and 5 there gives
                // 5.
                if (_countLose < otherDataBuyExtraMovesData._countLose)
                {
                    _countLose = otherDataBuyExtraMovesData._countLose;
                }
                // When the flags differ, the AND always gives false, so the result is started only
                // if both sides were started.
                if (_isStarted != otherDataBuyExtraMovesData._isStarted)
                {
                    _isStarted = _isStarted && otherDataBuyExtraMovesData._isStarted;
                }
            }
            else
            {
                // For any other offer data type nothing is merged; the mismatch is only logged.
                Debug.LogError("Error!!! Merg different ISpecificOfferDataBase");
            }
        }

        public ISpecificOfferDataBase Clone()
        {
            // The properties are set before _onChange is copied, so the clone's callback is still
            // null here and these assignments raise no change.
            BuyExtraMovesData newBuyExtraMovesData = new BuyExtraMovesData();
            newBuyExtraMovesData.CountLose = CountLose;
            newBuyExtraMovesData.IsStarted = IsStarted;
            newBuyExtraMovesData._eventsManager = this._eventsManager;
            newBuyExtraMovesData._onChange = _onChange;
            return newBuyExtraMovesData;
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
