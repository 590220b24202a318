/*
 * Abstract base for a pack group. It holds the group id, the id of the chosen pack, the group's
 * OfferState, a shared timer and the offer's specific data, and leaves eligibility, pack order,
 * parsing and UI details to subclasses. The owner supplies data and timer through SetSpecificData
 * and SetTimer, then calls Start with a callback. From then on every SetState reports the new
 * state to that callback until Stop clears it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BubbleBirds5.TemporaryItems.Logic;
using BubbleBirds5.Offers.Logic;
using CalveVel.Profile;
using Boomlagoon.JSON;

namespace BubbleBirds5.Offers.PurchasePack.Logic
{
    public abstract class PackGroupBase : IPackGroup
    {
        private string _id = string.Empty;
        private string _idLastPack = string.Empty;
        private string _idActivePack = string.Empty;
        private OfferState _state;
        /// <summary>
        /// Set by Start and cleared by Stop; while it is null, SetState changes the state without
        /// notifying anyone.
        /// </summary>
        private Action<OfferState> _onChangeState;
        private ITemporaryItem _timer;
        protected ISpecificOfferDataBase _data;


        protected PackGroupBase()
        {
        }


        public string IdGroup
        {
            get
            {
                return _id;
            }
            protected set
            {
                _id = value;
            }
        }


        public string IdActivePack
        {
            get
            {
                return _idActivePack;
            }
            protected set
            {
                _idActivePack = value;
            }
        }


        public OfferState State
        {
            get
            {
                return _state;
            }
        }


        public abstract int DurationTime { get; }


        public abstract Type TypeUI { get; }


        public abstract List<string> IdAddShopItems { get; }


        public abstract List<string> IdRemoveShopItems { get; }


        protected ITemporaryItem Timer
        {
            get
            {
                return _timer;
            }
        }


        public void SetSpecificData(ISpecificOfferDataBase data)
        {
            _data = data;
        }


        public void SetTimer(ITemporaryItem timer)
        {
            _timer = timer;
        }


        public virtual void SetState(OfferState state)
        {
            // The state is stored before the callback runs, so a handler that reads State already
            // sees the new value.
            _state = state;
            if (_onChangeState != null)
            {
                _onChangeState(_state);
            }
        }

        public virtual void Start(Action<OfferState> onChangeState)
        {
            _onChangeState = onChangeState;
        }

        public virtual void Stop()
        {
            _onChangeState = null;
        }

        /// <summary>
        /// The chosen pack id is kept in IdActivePack, which subclasses read when they pick the
        /// next pack.
        /// </summary>
        public virtual void SetLastPack(string id)
        {
            IdActivePack = id;
        }


        public abstract bool CanActiveGroup();


        public abstract string GetNextIdPack();


        public abstract void Init(JSONObject groupParams);


        public abstract bool IsContainPack(string idPack);
    }
}
