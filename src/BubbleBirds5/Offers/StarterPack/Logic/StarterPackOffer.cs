/*
 * Runs a starter pack offer for users who have not paid. Losses are counted per round, and once
 * the player is past a minimum level with enough losses, the current pack is activated and a timer
 * is started for the configured duration. When the timer ends, the pack is deactivated, the loss
 * count is reset, and the next pack in config order becomes current, cycling back to the first.
 * Progress (active flag, loss count, last pack id) lives in the StarterPackData inside _data, so
 * SetData must run before Init, whose OnInit reads it. CheckActiveStarterPack reconciles the flag,
 * the timer and the conditions, and sets State to Started, WaitStart or NoAvaliable.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Offers.Logic;
using BubbleBirds5.Offers.View;
using Facebook.Unity;
using Newtonsoft.Json;
using UnityEngine;
using Boomlagoon.JSON;

namespace BubbleBirds5.Offers.StarterPack.Logic
{
    public class StarterPackOffer : OfferBase
    {
        private const string KEY_PACKS = "packs"; // Содержит в себе все StarterPack для сменны
        private const string KEY_REMOVE = "remove"; // idShopItem удаление
        private const string KEY_ADD = "add"; // idShopItem добовление

        private const string KEY_TYPE_UI = "typeUI"; // Кастомное ui

        private const string KEY_MIN_LEVEL = "minLevel"; // Начиная с какого уровня будет доступен старт пак   
        private const string KEY_COUNT_LOSE = "countLoseHeartForActivated"; // Количество проигрышей для активации
        private const string KEY_DURATION = "duration"; // Продолжительность в секундах действия пака

        private CalveVel.Profile.StarterPackData _specificData;

        private StarterPackItem _currentStarterPack;

        /// <summary>
        /// One entry per element of the packs array, in config order, including elements without
        /// ids. OnInit turns each one into a StarterPackItem.
        /// </summary>
        private readonly List<PackData> _packsData = new List<PackData>();

        /// <summary>
        /// Holds only the non-empty add ids. A non-empty list is one condition of
        /// CanActiveStarterPack, and its first entry seeds IdLastPack.
        /// </summary>
        private readonly List<string> _idAddStarterPacks = new List<string>();
        private readonly List<string> _idRemoveStarterPacks = new List<string>();

        private readonly List<StarterPackItem> _allStarterPack = new List<StarterPackItem>();

        /// <summary>
        /// These defaults apply when the config omits minLevel, countLoseHeartForActivated or
        /// duration. A zero duration is passed to AddTimer unchanged.
        /// </summary>
        private int _minLevelForAvaliable = 7;
        private int _сountLoseHeartForActivated = 25;
        private TimeSpan _duration = TimeSpan.Zero;

        public StarterPackOffer()
        {

        }

        public override bool IsAvaliable
        {
            get
            {
                // The offer is available only while ShopManager reports the user as not payable.
                var isPayble = CalveVel.Helpers.Singleton.PermanentSingleton<CalveVel.Controller.ShopManager>.Instance.IsUserPayable;
                return !isPayble;
            }
        }

        public bool IsActive
        {
            get { return State == OfferState.Started; }
        }

        public override Type TypeUI
        {
            // Null when there is no current pack, when its PackData is null, or when the typeUI
            // name did not resolve to a type.
            get { return _currentStarterPack == null || _currentStarterPack.PackData == null ? null :
                _currentStarterPack.PackData.typeUI; }
        }

        public StarterPackItem CurrentStarterPack
        {
            get { return _currentStarterPack; }
            private set
            {
                // Assigning a pack also stores its Id as IdLastPack in the profile data, so the
                // choice persists. Assigning null leaves IdLastPack unchanged.
                _currentStarterPack = value;
                if (_currentStarterPack != null)
                {
                    SpecificData.IdLastPack = _currentStarterPack.Id;
                }
            }
        }

        #region Test
        public void TestStartOffer(string id)
        {
            TestStopOffer();
            // Matches ids case-insensitively. If no pack has this id, the current pack becomes
            // null.
            CurrentStarterPack = _allStarterPack.Find(x => x.Id.Equals(id, StringComparison.CurrentCultureIgnoreCase));            
            SetActiveStarterPack(true);
            State = OfferState.Started;
        }

        public override void TestStopOffer()
        {
            // Resets the loss count and moves to the next pack, then clears the active flag
            // directly so that SetActiveStarterPack(true) in TestStartOffer sees a real change.
            OnDeactiveStarterPack();
            SpecificData.IsActiveStarterPack = false;
            SpecificData.CountLoseHeart = 0;
            if (Timer.IsActive)
            {
                Timer.Remove();
            }
        }
        #endregion Test

        private CalveVel.Profile.StarterPackData SpecificData
        {
            get
            {
                if (_specificData == null)
                {
                    // Cast once and cached, so SetData must have been called before the first
                    // read.
                    _specificData = (CalveVel.Profile.StarterPackData)_data.SpecificOfferData;
                }
                return _specificData;
            }
        }



        private bool CanActiveStarterPack
        {
            get
            {
                int currentLevel = CalveVel.Helpers.Singleton.PermanentSingleton<Controller.ProfileController>.Instance.Current.GetProgress().GetLastLevelProgress().LevelNumber;
                // The comparison is strictly greater: with the default 7, level 8 qualifies and
                // level 7 does not.
                bool isOpenLevel = currentLevel > _minLevelForAvaliable;
                // Example with defaults: level 10, two add ids and 25 losses gives true, while 24
                // losses gives false.
                return isOpenLevel && _idAddStarterPacks.Count > 0 && SpecificData.CountLoseHeart >= _сountLoseHeartForActivated;
            }
        }

        public override string TimerIdForOffer
        {
            get { return "StarterPack"; }
        }

        public override List<string> IdAddShopItems
        {
            get
            {
                // Builds a new list on each read, empty when there is no current pack or its add
                // id is empty.
                List<string> temp = new List<string>();
                string idItem = _currentStarterPack == null ? string.Empty : _currentStarterPack.PackData.idAddShopItem;
                if (!string.IsNullOrEmpty(idItem))
                {
                    temp.Add(idItem);
                }
                return temp;
            }
        }

        public override List<string> IdRemoveShopItems
        {
            get
            {
                List<string> temp = new List<string>();
                string idItem = _currentStarterPack == null ? string.Empty : _currentStarterPack.PackData.idRemoveShopItem;
                if (!string.IsNullOrEmpty(idItem))
                {
                    temp.Add(idItem);
                }
                return temp;
            }
        }

        public override CalveVel.Profile.OfferData CreateEmptyData(string id)
        {
            CalveVel.Profile.StarterPackData specificData = new CalveVel.Profile.StarterPackData();
            // 30 already meets the default threshold of 25, so a new profile satisfies the loss
            // condition straight away.
            specificData.CountLoseHeart = 30;
            return new CalveVel.Profile.OfferData(id, specificData);
        }
        
        public override void StartOffer()
        {
            if (IsAvaliable)
            {
                CheckActiveStarterPack();
            }
            else
            {
                State = OfferState.NoAvaliable;
            }
        }
        
        protected override void ParseOfferParams(JSONObject offerParams)
        {
            // Cleared first so a second parse does not append to the earlier lists. With null
            // params the lists stay empty while the numeric settings keep their earlier values.
            _idAddStarterPacks.Clear();
            _idRemoveStarterPacks.Clear();
            _packsData.Clear();

            if (offerParams == null)
            {
                UnityEngine.Debug.LogErrorFormat("Error parse Offer Params {0} !!! OfferParams is null", ID);
                return;
            }

            if (offerParams.ContainsKey(KEY_MIN_LEVEL))
            {
                _minLevelForAvaliable = (int)offerParams.GetNumber(KEY_MIN_LEVEL);
            }

            if (offerParams.ContainsKey(KEY_COUNT_LOSE))
            {
                _сountLoseHeartForActivated = (int)offerParams.GetNumber(KEY_COUNT_LOSE);
            }

            if (offerParams.ContainsKey(KEY_DURATION))
            {
                int durationSecond = (int)offerParams.GetNumber(KEY_DURATION);
                // The config gives seconds, e.g. 3600 becomes a one-hour TimeSpan.
                _duration = TimeSpan.FromSeconds(durationSecond);
            }

            if (offerParams.ContainsKey(KEY_PACKS))
            {
                JSONArray packsArray = offerParams.GetArray(KEY_PACKS);

                // Создание паков
                foreach (JSONValue jsonPack in packsArray)
                {
                    JSONObject jsonPackObj = jsonPack.Obj;

                    PackData packData = new PackData();

                    if (jsonPackObj.ContainsKey(KEY_REMOVE))
                    {
                        string idShopItemRemove = jsonPackObj.GetString(KEY_REMOVE);
                        if (!string.IsNullOrEmpty(idShopItemRemove))
                        {
                            _idRemoveStarterPacks.Add(idShopItemRemove);
                            packData.idRemoveShopItem = idShopItemRemove;
                        }
                    }

                    if (jsonPackObj.ContainsKey(KEY_ADD))
                    {
                        string idShopItemAdd = jsonPackObj.GetString(KEY_ADD);

                        if (!string.IsNullOrEmpty(idShopItemAdd))
                        {
                            _idAddStarterPacks.Add(idShopItemAdd);
                            packData.idAddShopItem = idShopItemAdd;
                        }
                    }

                    if (jsonPackObj.ContainsKey(KEY_TYPE_UI))
                    {
                        string typeUI = jsonPackObj.GetString(KEY_TYPE_UI);
                        // Type.GetType returns null when the name does not resolve, which leaves
                        // TypeUI null for this pack.
                        packData.typeUI = Type.GetType(typeUI);
                    }
                    _packsData.Add(packData);
                }
            }
        }

        protected override void OnInit()
        {
            foreach (PackData packData in _packsData)
            {
                StarterPackItem item = CreatePack(packData);
                _allStarterPack.Add(item);
            }

            // When the profile has no stored pack, the first configured add id is stored as the
            // last pack.
            if (_idAddStarterPacks.Count > 0 && SpecificData.IdLastPack.Equals(string.Empty))
            {
                SpecificData.IdLastPack = _idAddStarterPacks[0];
            }

            // Assigned to the field rather than the property, so IdLastPack is not written again.
            // The result is null when no pack Id equals the stored value.
            _currentStarterPack = _allStarterPack.Find(x => x.Id == SpecificData.IdLastPack);

            base.OnInit();
        }

        protected override void OnActiveOffer()
        {
            // Round results and payable changes only matter while the offer is Started or
            // WaitStart, so they are subscribed together with the base listeners.
            GEvents.AddListener<GE_Game.EndRoundGame>(OnEndRoundGame);
            GEvents.AddListener<GE_Shop.ChangeStatePayble>(OnChangePayble);
            base.OnActiveOffer();
        }

        protected override void OnDeactiveOffer()
        {
            GEvents.RemoveListener<GE_Game.EndRoundGame>(OnEndRoundGame);
            GEvents.RemoveListener<GE_Shop.ChangeStatePayble>(OnChangePayble);
            base.OnDeactiveOffer();
        }

        protected override void OnChangeProfile()
        {
            base.OnChangeProfile();
            CheckActiveStarterPack();
        }

        protected override void OnEndTimer()
        {
            // Deactivating resets the losses and advances to the next pack. StartOffer then
            // re-evaluates, leaving the offer in WaitStart unless the loss threshold is zero or
            // the user has become payable.
            SetActiveStarterPack(false);
            StartOffer();
            base.OnEndTimer();
        }

        private StarterPackItem CreatePack(PackData packData)
        {
            var item = new StarterPackItem(packData);
            return item;
        }

        private void CheckActiveStarterPack()
        {
            if (!IsAvaliable)
            {
                // When the user becomes payable, an active pack is turned off, which also resets
                // the losses and advances the pack.
                if (SpecificData.IsActiveStarterPack)
                {
                    SetActiveStarterPack(false);
                }
                State = OfferState.NoAvaliable;
                return;
            }

            if (Timer != null)
            {
                // The flag and the timer disagree, e.g. the flag is true but the timer has already
                // run out. The flag follows the timer, so an expired pack is deactivated and a
                // running timer marks the pack active.
                if (Timer.IsActive != SpecificData.IsActiveStarterPack)
                {
                    SetActiveStarterPack(Timer.IsActive);
                }
                else if (!SpecificData.IsActiveStarterPack && CanActiveStarterPack)
                {
                    // Inactive and in sync, so the pack is activated only when level, pack list
                    // and loss count allow it.
                    SetActiveStarterPack(true);
                }
            }
            else
            {
                // Without a timer item the pack is activated regardless of the conditions, and
                // OnActiveStarterPack starts no timer.
                SetActiveStarterPack(true);
            }

            if (SpecificData.IsActiveStarterPack)
            {
                State = OfferState.Started;
            }
            else
            {
                State = OfferState.WaitStart;
            }
        }

        private void SetActiveStarterPack(bool val)
        {
            // Does nothing when the value is unchanged, so the activate or deactivate hook runs
            // once per transition.
            if (SpecificData.IsActiveStarterPack == val)
            {
                return;
            }

            SpecificData.IsActiveStarterPack = val;

            if (SpecificData.IsActiveStarterPack)
            {
                OnActiveStarterPack();
            }
            else
            {
                OnDeactiveStarterPack();
            }
        }

        private StarterPackItem NextStarterPack()
        {
            // IndexOf gives -1 for a null or unknown current pack, so the result is the first
            // pack. From the last of three packs (index 2) it wraps to index 0.
            int currentIndex = _allStarterPack.IndexOf(CurrentStarterPack);
            currentIndex++;
            if (currentIndex >= _allStarterPack.Count)
            {
                currentIndex = 0;
            }
            return _allStarterPack[currentIndex];
        }

        private void OnActiveStarterPack()
        {
            // A timer that is already running is left alone, so syncing the flag to a live timer
            // does not restart it.
            if (Timer != null && !Timer.IsActive)
            {
                Timer.AddTimer(_duration);
            }
        }

        private void OnDeactiveStarterPack()
        {

            SpecificData.CountLoseHeart = 0;

            CurrentStarterPack = NextStarterPack();
        }

        private void OnEndRoundGame(GE_Game.EndRoundGame data)
        {
            // Losses are counted only while the offer is available and no pack is active. A win
            // adds nothing but still re-checks the conditions.
            if (IsAvaliable && !SpecificData.IsActiveStarterPack)
            {
                if (!data.isWin)
                {
                    SpecificData.CountLoseHeart += 1;
                }
                CheckActiveStarterPack();
            }
        }

        private void OnChangePayble(GE_Shop.ChangeStatePayble data)
        {
            CheckActiveStarterPack();
        }

        public sealed class PackData
        {
            /// <summary>
            /// Stays null when the pack has no typeUI key or the name does not resolve. The ids
            /// default to empty strings.
            /// </summary>
            public Type typeUI;
            public string idAddShopItem = string.Empty;
            public string idRemoveShopItem = string.Empty;
        };
    }
}
