/*
 * Pack group that offers packs after the player loses enough rounds, limited to players whose
 * real-money spending falls within a configured range. Init reads the group id, loss threshold,
 * timer length in seconds, spending bounds and ordered pack list from JSON. Start calls
 * UpdateState, which sets listeners by state. In WaitStart it counts lost rounds, watches
 * purchases and starts the shared timer once the loss count reaches the threshold. In Started it
 * watches that timer and moves to Completed when it stops. The loss count and active flag live in
 * the shared PurchasePackLoseData, so the owning offer can read and reset them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BubbleBirds5.Controller;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Offers.Logic;
using BubbleBirds5.TemporaryItems.Logic;
using Boomlagoon.JSON;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile;
using CalveVel.Profile.Progress;

namespace BubbleBirds5.Offers.PurchasePack.Logic
{
    public class PackGroupLose : PackGroupBase
    {
        private const string IDGROUP = "idGroup";
        private const string COUNT_LOSE_FOR_NEXT_PACK = "countLoseForNextPack";
        private const string TIMER = "timer";
        private const string MIN_SPENT_MONEY = "minSpentMoney";
        private const string MAX_SPENT_MONEY = "maxSpentMoney";
        private const string PACKS = "packs";
        /// <summary>
        /// Losses that must build up in SpecificData.CountLose before the timer starts; it is 0
        /// when the JSON leaves it out, so any non-negative count meets it.
        /// </summary>
        private int _countLoseForNextPack;
        private PurchasePackLoseData _specificData;
        /// <summary>
        /// Duration in seconds handed to the timer, exposed as DurationTime.
        /// </summary>
        private int _timer;
        private List<PackItem> _packItemsData = new List<PackItem>();
        private PackItem _curPack;
        private float _minSpentMoney = -1;
        private float _maxSpentMoney = -1;
        private bool _enableLog;


        public override int DurationTime
        {
            get
            {
                return _timer;
            }
        }


        /// <summary>
        /// Casts _data on first access and caches it, so a later SetSpecificData call does not
        /// change what this returns.
        /// </summary>
        private PurchasePackLoseData SpecificData
        {
            get
            {
                if (_specificData == null)
                {
                    _specificData = (PurchasePackLoseData)_data;
                }
                return _specificData;
            }
        }


        public override void SetLastPack(string id)
        {
            base.SetLastPack(id);
            // Caches the matching PackItem so TypeUI and the shop item lists follow this pack. An
            // id not in this group leaves it null, and those members then return null or empty
            // lists.
            _curPack = GetPackItem(id);
        }


        public override Type TypeUI
        {
            get
            {
                if (_curPack != null)
                {
                    return _curPack.TypeUI;
                }
                return null;
            }
        }

        public override List<string> IdAddShopItems
        {
            get
            {
                List<String> items = new List<String>();
                if (_curPack != null)
                {
                    items.Add(_curPack.IdAddShopItem);
                }
                return items;
            }
        }

        public override List<string> IdRemoveShopItems
        {
            get
            {
                List<String> items = new List<String>();
                if (_curPack != null)
                {
                    items.Add(_curPack.IdRemoveShopItem);
                }
                return items;
            }
        }


        public override void Init(JSONObject groupParams)
        {
            if (groupParams.ContainsKey(IDGROUP))
            {
                IdGroup = groupParams.GetString(IDGROUP);
            }

            if (groupParams.ContainsKey(COUNT_LOSE_FOR_NEXT_PACK))
            {
                _countLoseForNextPack = (int)groupParams.GetNumber(COUNT_LOSE_FOR_NEXT_PACK);
            }

            if (groupParams.ContainsKey(TIMER))
            {
                _timer = (int)groupParams.GetNumber(TIMER);
            }

            if (groupParams.ContainsKey(MIN_SPENT_MONEY))
            {
                _minSpentMoney = (int)groupParams.GetNumber(MIN_SPENT_MONEY);
            }

            if (groupParams.ContainsKey(MAX_SPENT_MONEY))
            {
                _maxSpentMoney = (int)groupParams.GetNumber(MAX_SPENT_MONEY);
            }

            if (groupParams.ContainsKey(PACKS))
            {
                _packItemsData.Clear();
                JSONArray array = groupParams.GetArray(PACKS);
                foreach (JSONValue value in array)
                {
                    PackItem item = new PackItem();
                    item.Parse(value.Obj);
                    _packItemsData.Add(item);
                }
            }
        }


        public override void Start(Action<OfferState> onChangeState)
        {
            base.Start(onChangeState);
            UpdateState();
        }


        public override void Stop()
        {
            UnsubscribeAll();
            base.Stop();
        }


        /// <summary>
        /// Both bounds are inclusive: with min 0 and max 50, spending of 0 or 50 qualifies and 50.5
        /// does not.
        /// </summary>
        public override bool CanActiveGroup()
        {
            ClientDataComponent clientData = PermanentSingleton<ProfileController>.Instance.Current.ClientData;
            if (clientData.RealMoneySpent >= _minSpentMoney
                && clientData.RealMoneySpent <= _maxSpentMoney)
            {
                return true;
            }
            return false;
        }


        public override string GetNextIdPack()
        {
            if (_packItemsData.Count == 0)
            {
                Debug.LogError("Error!!! list pack is empty for group: " + IdGroup);
                return null;
            }

            // With no active pack yet, the group starts from its first pack.
            if (string.IsNullOrEmpty(IdActivePack))
            {
                return _packItemsData[0].IdPack;
            }

            // Cycles through the list in order. With packs a, b, c and active c, index 2 becomes 3
            // and wraps to 0, returning a. An active id not in the list gives -1, then 0, so it
            // also returns a.
            int index = _packItemsData.FindIndex((PackItem x) => 
            {
                return x.IdPack == IdActivePack;
            });

            index++;
            if (index >= _packItemsData.Count)
            {
                index = 0;
            }
            return _packItemsData[index].IdPack;
        }


        public override bool IsContainPack(string idPack)
        {
            return _packItemsData.Find((PackItem x) =>
            {
                return x.IdPack == idPack;
            }) != null;
        }


        private PackItem GetPackItem(string id)
        {
            return _packItemsData.Find((PackItem x) =>
            {
                return x.IdPack == id;
            });
        }


        private void UnsubscribeAll()
        {
            GEvents.RemoveListener<GE_Game.EndRoundGame>(OnEndRoundGame);
            GEvents.RemoveListener<GE_TemporaryItem.ChangeStateActiveItem>(OnChangeTimerState);
            GEvents.RemoveListener<GE_Shop.RealPurchaseItem>(OnRealPurchase);
        }


        private void UpdateState()
        {
            // All three listeners are dropped first, so each call leaves only the ones for the
            // current state, whatever was attached before.
            UnsubscribeAll();

            if (_enableLog)
            {
                Debug.LogFormat("Group {0} state {1}", IdGroup, State);
            }
            switch (State)
            {
                case OfferState.WaitStart:
                    GEvents.AddListener<GE_Game.EndRoundGame>(OnEndRoundGame);
                    GEvents.AddListener<GE_Shop.RealPurchaseItem>(OnRealPurchase);
                    // Checked at once as well, since the loss count may already meet the threshold
                    // from earlier rounds.
                    CheckStartTimer();
                    break;
                case OfferState.Started:
                    GEvents.AddListener<GE_TemporaryItem.ChangeStateActiveItem>(OnChangeTimerState);
                    // Checked at once in case the timer stopped before this group was started.
                    CheckCompleteTimer();
                    break;
            }
        }


        private void OnChangeTimerState(GE_TemporaryItem.ChangeStateActiveItem data)
        {
            // The timer event is global, so only changes to this group's own timer count.
            if (Timer != null
                && Timer.Id == data.item.Id)
            {
                CheckCompleteTimer();
            }
        }


        private void OnEndRoundGame(GE_Game.EndRoundGame data)
        {
            // Only lost rounds count; wins leave the counter unchanged.
            if (!data.isWin)
            {
                SpecificData.CountLose++;
                CheckStartTimer();
            }
        }


        private void OnRealPurchase(GE_Shop.RealPurchaseItem data)
        {
            // A real purchase may push spending out of the allowed range; the group then ends at
            // once and tells the owner through the state callback.
            if (CanActiveGroup() == false)
            {
                UnsubscribeAll();
                SetState(OfferState.Completed);
            }
        }


        private void CheckStartTimer()
        {
            // IsActiveOffer keeps the timer from being started a second time while a pack is
            // already running.
            if (SpecificData.CountLose >= _countLoseForNextPack 
                && SpecificData.IsActiveOffer == false)
            {
                SpecificData.IsActiveOffer = true;
                // The callback moves the group to Started and runs UpdateState again, switching
                // listeners from loss tracking to timer tracking.
                Timer.AddTimer(TimeSpan.FromSeconds(DurationTime), () =>
                    {
                        SetState(OfferState.Started);
                        UpdateState();
                    });
            }
        }


        private void CheckCompleteTimer()
        {
            // Completes only when the timer is no longer active and the group is in Started; in
            // any other state nothing happens.
            if (Timer != null && Timer.IsActive == false)
            {
                if (State == OfferState.Started)
                {
                    UnsubscribeAll();
                    SetState(OfferState.Completed);
                }
            }
        }
    }
}
