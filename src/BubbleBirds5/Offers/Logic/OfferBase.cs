/*
 * Base class for offers. Init stores the id, lets the subclass parse its JSON params and then runs
 * OnInit, while SetData attaches the profile record. Each State change runs OnChangeStateOffer and
 * then reports GE_Offer.OfferChangeState through GEvents. Started and WaitStart count as active.
 * Only a move between active and inactive adds or removes the connect and timer listeners, and
 * moving to inactive also stops the offer's timer. When the timer for this offer's TimerIdForOffer
 * turns inactive, OnEndTimer runs, and a connect event runs OnChangeProfile.
 */
using System;
using Facebook.Unity;
using BubbleBirds5.Events;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.TemporaryItems.Logic;
using Singleton = CalveVel.Helpers.Singleton.PermanentSingleton<BubbleBirds5.TemporaryItems.Logic.TemporaryItemsController>;
using UnityEngine;
using System.Collections.Generic;
using Boomlagoon.JSON;

namespace BubbleBirds5.Offers.Logic
{
    public abstract class OfferBase : IOffer
    {
        protected CalveVel.Profile.OfferData _data;

        private string _id = string.Empty;
        private OfferState _state;
        /// <summary>
        /// Starts false, so an offer whose first state is inactive never runs OnDeactiveOffer. It
        /// records only whether the last state was active or inactive, not which state it was.
        /// </summary>
        private bool _previosStateActive;

        private bool _enableLog;

        protected OfferBase()
        {
        
        }

        public string ID
        {
            get { return _id; }
        }

        public OfferState State 
        { 
            get { return _state;}
            protected set
            {
                // Setting the same state does nothing, so neither the hooks nor the event fire.
                // The field is assigned before OnChangeStateOffer, so hooks and event listeners
                // that read State already see the new value.
                if (_state != value)
                {
                    _state = value;
                    OnChangeStateOffer(_state);

                    var offerState = new GE_Offer.OfferChangeState();
                    offerState.offer = this;
                    offerState.sender = this;
                    GEvents.Report(offerState);
                }
            }
        }

        public abstract Type TypeUI { get; }

        public virtual bool IsAvaliable
        {
            get { return true; }
        }

        public abstract void StartOffer();

        public ITemporaryItem Timer
        {
            get
            {
                // Looked up in the TemporaryItemsController singleton on every read, and it can be
                // null, so callers check it.
                return Singleton.Instance.GetItem(TimerIdForOffer); ;
            }
        }

        public abstract string TimerIdForOffer { get; }

        public abstract List<string> IdAddShopItems { get; }
        public abstract List<string> IdRemoveShopItems { get; }

        public virtual void Init(string id, JSONObject objOfferParams)
        {
            _id = id;
            // Params are parsed before OnInit, so OnInit can rely on the parsed values.
            ParseOfferParams(objOfferParams);
            OnInit();
        }

        public virtual void SetData(CalveVel.Profile.OfferData data)
        {
            _data = data;
        }

        public abstract CalveVel.Profile.OfferData CreateEmptyData(string id);

        protected abstract void ParseOfferParams(JSONObject objOfferParams);

        public virtual void TestStopOffer()
        {

        }

        protected virtual void OnInit()
        {
        }

        protected virtual void OnActiveOffer()
        {
            if (_enableLog) Debug.LogFormat("OnActiveOffer + {0}", ID);
            GEvents.AddListener<GE_Common.ConnectToFacebook>(OnConnectToFB);
            GEvents.AddListener<GE_TemporaryItem.ChangeStateActiveItem>(OnChangeStateTimer);
        }

        protected virtual void OnDeactiveOffer()
        {
            if (_enableLog) Debug.LogFormat("OnDeactiveOffer - {0}", ID);
            GEvents.RemoveListener<GE_TemporaryItem.ChangeStateActiveItem>(OnChangeStateTimer);
            GEvents.RemoveListener<GE_Common.ConnectToFacebook>(OnConnectToFB);
            if (Timer != null)
            {
                Timer.Stop();
            }
        }

        protected virtual void OnChangeProfile()
        {
        }

        protected virtual void OnEndTimer()
        {
        }

        protected virtual bool GetActiveStateOffer(OfferState state)
        {
            // Example: a move from WaitStart to Started stays active, so the listeners are not
            // added a second time.
            return state == OfferState.Started || state == OfferState.WaitStart;
        }
        
        protected virtual void OnChangeStateOffer(OfferState state)
        {
            if (_enableLog) Debug.LogFormat("OnChangeStateOffer {0} : {1}", ID, state);

            bool isActiveState = GetActiveStateOffer(state);

            // The new state is on the same side as before, e.g. Started to WaitStart, so there is
            // nothing to add or remove.
            if (_previosStateActive == isActiveState)
            {
                return;
            }

            _previosStateActive = isActiveState;

            if (isActiveState)
            {
                OnActiveOffer();
            }
            else
            {
                OnDeactiveOffer();
            }
        }

        private void OnChangeStateTimer(GE_TemporaryItem.ChangeStateActiveItem data)
        {
            if (_enableLog) Debug.LogFormat("OnChangeStateTimer {0} active {1}", data.item.Id, data.isActive);
            // Only the end of this offer's own timer counts. Other items, and timers turning
            // active, are ignored.
            if (data.item.Id == TimerIdForOffer && data.isActive == false)
            {
                OnEndTimer();
            }
            
        }

        private void OnConnectToFB(GE_Common.ConnectToFacebook e)
        {
            OnChangeProfile();
        }

    }
}
