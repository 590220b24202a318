/*
 * Keeps the IDs of chests reported through ChestRegisterMessage, resolves each ID to an
 * IChestInformer through the informer holder and watches its state changes. A chest reaching Done
 * is dropped from both lists. The ID list is saved as JSON to ObscuredPrefs after each
 * registration or removal and on Pause, and Init loads it back, adding only IDs not already kept.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Chests;
using Assets.Scripts.Chests.Interfaces;
using Assets.Scripts.Chests.StaticData;
using Assets.Scripts.Core.Interfaces;
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.Serialization;
using Chests.Events;
using UnityEngine;

namespace Assets.Scripts.QuestSystem.Controllers
{
    public class QuestChestKeeperController : IQuestChestKeeper, IHandleEventMessage<ChestRegisterMessage>, IChestRegister, IApplicationPauseable
    {
        /// <summary>
        /// ObscuredPrefs key for the JSON ID list.
        /// </summary>
        private const string CHEST_ID_KEY = "ChestIdKey";

        /// <summary>
        /// Informers resolved from kept IDs; an ID whose informer the holder can't find stays in
        /// _chestIDList with no entry here.
        /// </summary>
        public List<IChestInformer> ChestInformerList { get; private set; }

        /// <summary>
        /// Persisted list of kept IDs; GetState hands this same list instance to the saved state.
        /// </summary>
        private readonly List<string> _chestIDList;
        private readonly IChestInformerHolder _chestManager;

        private bool _enableLog;

        #region Constructor

        private QuestChestKeeperController(IChestInformerHolder chestManager)
        {
            _chestIDList = new List<string>();
            ChestInformerList = new List<IChestInformer>();
            _chestManager = chestManager;

            // Subscribed from construction on, so messages are handled even before Init loads the
            // saved list.
            SubscribeToEventMessage();
        }

        #endregion

        public static IQuestChestKeeper Create(IChestInformerHolder chestInformerHolder)
        {
            var instance = new QuestChestKeeperController(chestInformerHolder);
            return instance;
        }

        /// <summary>
        /// An ID already kept is ignored: ChestManager registers its saved chests again on each start.
        /// </summary>
        public void RegisterChest(string chestID)
        {
            if (_chestIDList.Contains(chestID)) return;
            _chestIDList.Add(chestID);
            AddChestInformer(chestID);
            SaveState();
        }

        #region Save \ Load

        public void Pause()
        {
            SaveState();
        }

        public void Init()
        {
            LoadState();
        }

        #endregion


        /// <summary>
        /// Runs for a chest reaching Done: drops its ID, unhooks the handler and saves at once so a
        /// finished chest is not loaded again.
        /// </summary>
        private void RemoveChest(IChestInformer chestInformer)
        {
            _chestIDList.Remove(chestInformer.ID);
            UnsubscribeFromChestInformer(chestInformer);
            ChestInformerList.Remove(chestInformer);
            SaveState();
        }

        #region Save \ Load

        private void SaveState()
        {
            var stateUse = GetState();
            var saveState = Serialization.Serialization.Json.Serialize(stateUse);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString(CHEST_ID_KEY, saveState);
        }

        private void LoadState()
        {
            var state = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString(CHEST_ID_KEY);

            // With nothing saved, both lists stay as they are.
            if (string.IsNullOrEmpty(state)) return;

            var loadState = (QuestChestKeeperState)Serialization.Serialization.Json.DeSerialize(state, typeof(QuestChestKeeperState));

            // IDs ChestManager has registered again this start are already kept and subscribed.
            foreach (var chestID in loadState.ChestIDList)
            {
                if (_chestIDList.Contains(chestID)) continue;
                _chestIDList.Add(chestID);
                // Loading does not save; the list is written on the next change or Pause.
                AddChestInformer(chestID);
            }
        }

        #endregion

        private void AddChestInformer(string chestID)
        {
            var chestInformer = _chestManager.GetChestInformer(chestID);

            // A missing informer only logs an error; the caller has already added the ID, which
            // stays kept and saved.
            if (chestInformer == null)
            {
                Debug.LogErrorFormat("[{0}] AddChestInformer: can't find chest with ID: {1}", GetType().Name, chestID);
                return;
            }

            SubscribeToChestInformerEvent(chestInformer);
            ChestInformerList.Add(chestInformer);
        }

        private QuestChestKeeperState GetState()
        {
            var state = new QuestChestKeeperState(_chestIDList);
            return state;
        }

        private void SubscribeToChestInformerEvent(IChestInformer chestInformer)
        {
            chestInformer.OnChestStateChangeEvent += OnChestInformerStateChengeHandler;
        }

        private void UnsubscribeFromChestInformer(IChestInformer chestInformer)
        {
            chestInformer.OnChestStateChangeEvent -= OnChestInformerStateChengeHandler;
        }

        private void OnChestInformerStateChengeHandler(IChestInformer chestInformer, ChestState chestState)
        {
            // Only Done removes a chest; other states keep it watched.
            if (chestState == ChestState.Done)
            {
                RemoveChest(chestInformer);
            }
        }

        private void SubscribeToEventMessage()
        {
            EventNotificationSystem.EventNotificationSystem.Global.Subscribe<ChestRegisterMessage>(this);
        }

        private void UnsubscribeFromEventNotifications()
        {
            EventNotificationSystem.EventNotificationSystem.Global.Unsubscribe<ChestRegisterMessage>(this);
        }

        public void Handle(object sender, ChestRegisterMessage eventMessage)
        {
            if (_enableLog) Debug.LogFormat("[{0}] Handle ChestRegisterMessage: {1}", GetType().Name, eventMessage.ChestID);

            RegisterChest(eventMessage.ChestID);
        }
    }
}
