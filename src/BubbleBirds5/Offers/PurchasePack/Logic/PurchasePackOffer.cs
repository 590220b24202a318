/*
 * Offer that runs purchase packs in groups, picking one group for the player and cycling through
 * its packs. ParseOfferParams builds a PackGroupLose for each configured group, all sharing this
 * offer's timer, and reads the minimum level. StartOffer checks the level and whether the user can
 * pay. TryStartOffer then picks the group that holds the last stored pack, or else the first
 * eligible group, and starts it with OnChangeStateGroup as its callback. When the group reports
 * Completed, SetNextItem moves the stored pack id on and the offer starts again. While the offer
 * is unavailable, winning a round or becoming payable triggers a new check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BubbleBirds5.Controller;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Offers.Logic;
using BubbleBirds5.TemporaryItems.Logic;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.Shop;
using CalveVel.Profile;
using Boomlagoon.JSON;
using CalveVel.Profile.Progress;

namespace BubbleBirds5.Offers.PurchasePack.Logic
{
    public class PurchasePackOffer : OfferBase
    {
        private const string KEY_GROUP = "group";
        private const string KEY_MIN_LEVEL = "minLevel";
        /// <summary>
        /// Minimum last-level number for the offer; 7 unless the minLevel key overrides it.
        /// </summary>
        private int _minLevelAvaliable = 7;
        private PurchasePackLoseData _specificData;
        private List<IPackGroup> _groups = new List<IPackGroup>();
        private IPackGroup _curActiveGroup;
        private bool _enableLog;


        public PurchasePackOffer()
        {
        }


        public override bool IsAvaliable
        {
            get
            {
                // Unavailable when there is no level progress yet. Otherwise the last level must
                // be at least _minLevelAvaliable and the user must be payable; with the default,
                // level 7 qualifies and level 6 does not.
                ILevelProgress level = PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLastLevelProgress();
                bool isPayble = PermanentSingleton<ShopManager>.Instance.IsUserPayable;

                return level == null ? false : level.LevelNumber >= _minLevelAvaliable && isPayble;
            }
        }


        public override Type TypeUI
        {
            get
            {
                if (_curActiveGroup != null)
                {
                    return _curActiveGroup.TypeUI;
                }
                return null;
            }
        }


        public override List<string> IdAddShopItems
        {
            get
            {
                if (_curActiveGroup != null)
                {
                    return _curActiveGroup.IdAddShopItems;
                }
                return new List<String>();
            }
        }


        public override List<string> IdRemoveShopItems
        {
            get
            {
                if (_curActiveGroup != null)
                {
                    return _curActiveGroup.IdRemoveShopItems;
                }
                return new List<String>();
            }
        }

        private PurchasePackLoseData SpecificData
        {
            get
            {
                if (_specificData == null)
                {
                    // Read from the offer data on first access and cached. The same object is
                    // handed to the groups, so both sides share the loss count, the active flag
                    // and the last pack id.
                    _specificData = (PurchasePackLoseData)_data.SpecificOfferData;
                }
                return _specificData;
            }
        }


        public override string TimerIdForOffer
        {
            get 
            {
                return "PurchasePack";
            }
        }


        public override OfferData CreateEmptyData(string id)
        {
            return new OfferData(id, new PurchasePackLoseData());
        }


        public override void StartOffer()    
        {
            if (IsAvaliable)
            {
                TryStartOffer();
            }
            else
            {
                State = OfferState.NoAvaliable;
            }
        }


        /// <summary>
        /// Forces a given pack. It clears the current run, stores the id, sets a loss count of 100
        /// so the threshold is met, and starts the group that holds the pack.
        /// </summary>
        public void TestStartOffer(string id)
        {
            TestStopOffer();

            SpecificData.IdLastPack = id;
            SpecificData.CountLose = 100;
            _curActiveGroup = FindLastGroup();
            _curActiveGroup.SetSpecificData(SpecificData);
            _curActiveGroup.Start(OnChangeStateGroup);
        }


        public override void TestStopOffer()
        {
            SpecificData.IsActiveOffer = false;
            SpecificData.CountLose = 0;
            if (Timer.IsActive)
            {
                Timer.Remove();
            }
        }


        protected override void OnInit()
        {
            base.OnInit();
        }


        /// <summary>
        /// Stops the current group so it drops its listeners before availability and the group
        /// choice are worked out again for the new profile.
        /// </summary>
        protected override void OnChangeProfile()
        {
            base.OnChangeProfile();

            if (_curActiveGroup != null)
            {
                _curActiveGroup.Stop();
            }
            StartOffer();
        }


        protected override void ParseOfferParams(JSONObject offerParams)
        {
            if (offerParams == null)
            {
                return;
            }

            if (offerParams.ContainsKey(KEY_GROUP))
            {
                JSONArray array = offerParams.GetArray(KEY_GROUP);
                foreach (JSONValue value in array)
                {
                    // Every group shares the offer's Timer. Array order sets priority, because
                    // GetActiveGroup takes the first eligible group.
                    IPackGroup group = new PackGroupLose();
                    group.SetTimer(Timer);
                    group.Init(value.Obj);
                    _groups.Add(group);
                }
            }

            if (offerParams.ContainsKey(KEY_MIN_LEVEL))
            {
                _minLevelAvaliable = (int)offerParams.GetNumber(KEY_MIN_LEVEL);
            }
        }


        protected override void OnChangeStateOffer(OfferState state)
        {
            base.OnChangeStateOffer(state);

            switch (state)
            {
                case OfferState.NoAvaliable:
                    // Listeners for round wins and payable changes exist only while the offer is
                    // unavailable; any other state removes them.
                    SubscribeEventOnNoAvailabilityState();
                    break;
                default:
                    UnsubscribeEventOnNoAvailabilityState();
                    break;
            }
        }


        protected override void OnEndTimer()
        {
            // Marks the group Completed before the base handling. If the group was started, its
            // callback passes this on to OnChangeStateGroup, which moves to the next pack.
            if (_curActiveGroup != null)
            {
                _curActiveGroup.SetState(OfferState.Completed);
            }
            base.OnEndTimer();
        }


        private void TryStartOffer()
        {
            // Nothing to do if the current group is still eligible and already running.
            if (_curActiveGroup != null 
                && _curActiveGroup.CanActiveGroup()
                && _curActiveGroup.State == OfferState.Started)
            {
                return;
            }

            IPackGroup group = FindLastGroup();
            bool isNeedSetNextItem = false;
            // A stored group that is no longer eligible is swapped for the first eligible one. If
            // it is still eligible, the offer was marked active and the timer has stopped, that
            // pack's run has ended, so the next pack is chosen.
            if (group != null && group.State != OfferState.Started)
            {
                if (group.CanActiveGroup() == false)
                {
                    group = GetNewActiveGroup();
                }
                else if (SpecificData.IsActiveOffer && Timer.IsActive == false)
                {
                    isNeedSetNextItem = true;
                }
            }

            // Stopping the old group removes its event listeners before the new one takes over.
            if (_curActiveGroup != null && group != _curActiveGroup)
            {
                _curActiveGroup.Stop();
            }
            _curActiveGroup = group;

            // SetNextItem reads _curActiveGroup, so it must run after the assignment above;
            // SetLastPack then points the group at the new stored id.
            if (isNeedSetNextItem)
            {
                SetNextItem();
                _curActiveGroup.SetLastPack(SpecificData.IdLastPack);
            }

            if (_curActiveGroup != null)
            {
                if (_enableLog)
                {
                    Debug.LogFormat("Start offer group {0} pack {1}", _curActiveGroup.IdGroup, _curActiveGroup.IdActivePack);
                }
                _curActiveGroup.SetSpecificData(SpecificData);
                _curActiveGroup.Start(OnChangeStateGroup);
            }
            else
            {
                Debug.LogError("Error!!! Don`t can start offer: " + ID);
            }
        }


        private IPackGroup FindLastGroup()
        {
            // Looks for the group that holds the stored pack id. Its state is Started while the
            // shared timer runs and WaitStart otherwise. With no match, the first eligible group
            // gets a fresh pack. The offer's own State is set to match.
            IPackGroup activeGroup = FindGroupByPack(SpecificData.IdLastPack);
            OfferState activeGroupState = OfferState.None;
            if (activeGroup != null)
            {
                activeGroup.SetLastPack(SpecificData.IdLastPack);
                if (Timer != null && Timer.IsActive)
                {
                    activeGroupState = OfferState.Started;
                }
                else
                {
                    activeGroupState = OfferState.WaitStart;
                }
            }
            else
            {
                activeGroup = GetNewActiveGroup();
                activeGroupState = OfferState.WaitStart;
            }

            if (activeGroup != null)
            {
                activeGroup.SetState(activeGroupState);
            }
            State = activeGroupState;

            return activeGroup;
        }


        private void OnChangeStateGroup(OfferState nState)
        {
            // A report of the current state is ignored, so a group setting the same state twice
            // triggers nothing.
            if (nState == State)
            {
                return;
            }
            State = nState;

            switch (nState)
            {
                // On completion the stored pack moves on and the offer restarts, which may keep
                // this group or pick another if spending has left its range.
                case OfferState.Completed:
                    {
                        SetNextItem();
                        StartOffer();
                        break;
                    }
            }
        }


        private void SubscribeEventOnNoAvailabilityState()
        {
            GEvents.AddListener<GE_Shop.ChangeStatePayble>(OnChangePayble);
            GEvents.AddListener<GE_Game.EndRoundGame>(OnEndLevel);
        }


        private void UnsubscribeEventOnNoAvailabilityState()
        {
            GEvents.RemoveListener<GE_Shop.ChangeStatePayble>(OnChangePayble);
            GEvents.RemoveListener<GE_Game.EndRoundGame>(OnEndLevel);
        }


        private void OnEndLevel(GE_Game.EndRoundGame data)
        {
            if (data.isWin)
            {
                CheckAvaliable();
            }
        }


        private void OnChangePayble(GE_Shop.ChangeStatePayble data)
        {
            if (data.isPayble)
            {
                CheckAvaliable();
            }
        }


        private void CheckAvaliable()
        {
            // Acts only while the offer is NoAvaliable, so these events cannot restart an offer
            // that is already running.
            if (IsAvaliable && State == OfferState.NoAvaliable)
            {
                SetNextItem();
                StartOffer();
            }
        }


        private void SetNextItem()
        {
            // The loss count resets only when a pack had been activated; a group that completes
            // without reaching the threshold keeps its losses.
            if (SpecificData.IsActiveOffer)
            {
                SpecificData.CountLose = 0;
            }
            SpecificData.IsActiveOffer = false;

            if (_curActiveGroup != null)
            {
                // An eligible group gives the next pack in its cycle; an ineligible one clears the
                // stored id.
                if (_curActiveGroup.CanActiveGroup())
                {
                    SpecificData.IdLastPack = _curActiveGroup.GetNextIdPack();
                }
                else
                {
                    SpecificData.IdLastPack = string.Empty;
                }
            }

            if (_enableLog)
            {
                Debug.LogFormat("SetNextItem set pack {0}", SpecificData.IdLastPack);
            }
        }


        private IPackGroup GetNewActiveGroup()
        {
            // Takes the first eligible group, resets it to WaitStart and stores its next pack id
            // both in the shared data and in the group.
            IPackGroup item = GetActiveGroup();
            if (item != null)
            {
                item.SetState(OfferState.WaitStart);
                SpecificData.IdLastPack = item.GetNextIdPack();
                item.SetLastPack(SpecificData.IdLastPack);
                return item;
            }

            Debug.LogError("No find active group for offer " + ID);
            return null;
        }


        private IPackGroup GetActiveGroup()
        {
            foreach (IPackGroup group in _groups)
            {
                if (group.CanActiveGroup())
                {
                    return group;
                }
            }
            return null;
        }


        private IPackGroup FindGroupByPack(string idPack)
        {
            foreach (IPackGroup group in _groups)
            {
                if (group.IsContainPack(idPack))
                {
                    return group;
                }
            }
            return null;
        }
    }
}
