/*
 * Keeps two lists: quests still waiting on a level-based unlock, and quest IDs that have already
 * started. Only the started list is saved, as JSON in ObscuredPrefs. A registration message
 * becomes a QuestTriggerData entry only when its reaction is a StartQuest and its first QuestMain
 * condition is a CompletedLevelTrigger that supplies a level. A quest-start message removes the
 * pending entry, records the ID and saves. Init loads the saved IDs, so a registration that
 * arrives before Init is not filtered against quests that have already started.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.QuestSystem.EventMessage;
using Assets.Scripts.Serialization;
using Assets.Scripts.TriggerSystems.Base;
using Assets.Scripts.TriggerSystems.Conditions;
using Assets.Scripts.TriggerSystems.Reactions;
using Assets.Scripts.TriggerSystems.StaticData;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace Assets.Scripts.QuestSystem.Controllers
{
    public class QuestTriggerDataController: 
        IQuestTriggerDataController,
        IHandleEventMessage<ConditionQuestStartEventMessage>,
        IHandleEventMessage<RegiterQuestTriggerMessage>,
        IQuestTriggerDataInformer
    {
        /// <summary>
        /// The ObscuredPrefs key that holds the serialized QuestUnlockDataState.
        /// </summary>
        private const string UNLOCK_DATA_INFO_KEY = "UnlockDataInfoKey";

        /// <summary>
        /// Pending unlocks, kept in registration order. A QuestID appears here at most once,
        /// because CreateQuestTriggerData rejects IDs that are already listed.
        /// </summary>
        private readonly List<QuestTriggerData> _questTriggerDataList;
        /// <summary>
        /// IDs of quests that have started. This is the only state that is saved. New entries are
        /// added without duplicates, and an ID in this list blocks any later registration for that
        /// quest.
        /// </summary>
        private readonly List<string> _questStartedOrPassedList;

        private bool _enableLog;
        
        /// <summary>
        /// The private constructor subscribes to the global event system, so an instance receives
        /// messages as soon as it is created.
        /// </summary>
        public static IQuestTriggerDataController Create()
        {
            return new QuestTriggerDataController();
        }

        private QuestTriggerDataController()
        {
            _questStartedOrPassedList = new List<string>();
            _questTriggerDataList = new List<QuestTriggerData>();

            SubscribeToEventMessage();
        }

        /// <summary>
        /// True while at least one registered quest is still waiting for its unlock level.
        /// </summary>
        public bool IsAnyQuestLocked()
        {
            if(_enableLog)
                Debug.LogFormat("[{0}] IsAnyQuestLocked - OK", this.GetType().Name);
            return _questTriggerDataList.Count > 0;
        }
        
        /// <summary>
        /// List.Find returns null when no pending entry has this ID, and that includes quests that
        /// have already started.
        /// </summary>
        public QuestTriggerData GetQuestUnlockData(string questID)
        {
            var questUnlockData = _questTriggerDataList.Find(
                questTriggerData => questTriggerData.QuestID.Equals(questID)
            );
            return questUnlockData;
        }

        /// <summary>
        /// Returns the earliest registered pending unlock, or null when nothing is pending.
        /// </summary>
        public QuestTriggerData GetFirstUnlockData()
        {
            return _questTriggerDataList.Count == 0 ? null : _questTriggerDataList[0];
        }

        /// <summary>
        /// Loads the saved started IDs. Call it before registrations arrive, so that quests which
        /// have already started are not added as pending.
        /// </summary>
        public void Init()
        {
            LoadState();
        }
        
        /// <summary>
        /// Handles a quest start by removing the pending unlock, recording the ID and saving the
        /// state.
        /// </summary>
        public void Handle(object sender, ConditionQuestStartEventMessage eventMessage)
        {
            if(_enableLog)
                Debug.LogFormat("[{0}] Handle ConditionQuestStartEventMessage: {1}", this.GetType().Name, eventMessage.QuestName);
            QuestStarted(eventMessage.QuestName);
        }
        
        /// <summary>
        /// Handles a registration message. Its trigger data may be dropped by the rules in
        /// CreateQuestTriggerData.
        /// </summary>
        public void Handle(object sender, RegiterQuestTriggerMessage eventMessage)
        {
            if(_enableLog)
                Debug.LogFormat("[{0}] Handle RegiterQuestTriggerMessage", this.GetType().Name);
            AddQuestTriggerData(eventMessage.QuestTriggerStaticData);
        }
        
        /// <summary>
        /// If the deserialized state is null, or its list is null or empty, the in-memory list
        /// stays as it is. Otherwise the saved IDs are appended to it.
        /// </summary>
        private void LoadState()
        {
            var serializedJson = ObscuredPrefs.GetString(UNLOCK_DATA_INFO_KEY);
            var deserializedState = (QuestUnlockDataState) Serialization.Serialization.Json.DeSerialize(serializedJson, typeof(QuestUnlockDataState));

            if (deserializedState == null) return;
            if (deserializedState.QuestStartedOrPassedList == null) return;
            if (deserializedState.QuestStartedOrPassedList.Count == 0) return;

            _questStartedOrPassedList.AddRange(deserializedState.QuestStartedOrPassedList);
        }

        /// <summary>
        /// Writes the whole started list every time, replacing the previous value.
        /// </summary>
        private void SaveState()
        {
            var questUnlockDataState = GetState();
            var serializedJson = Serialization.Serialization.Json.Serialize(questUnlockDataState);
            ObscuredPrefs.SetString(UNLOCK_DATA_INFO_KEY, serializedJson);
        }
        
        private void SubscribeToEventMessage()
        {
            EventNotificationSystem.EventNotificationSystem.Global.Subscribe<ConditionQuestStartEventMessage>(this);
            EventNotificationSystem.EventNotificationSystem.Global.Subscribe<RegiterQuestTriggerMessage>(this);
        }

        private void UnsubscribeFromEventMessage()
        {
            EventNotificationSystem.EventNotificationSystem.Global.Unsubscribe<ConditionQuestStartEventMessage>(this);
            EventNotificationSystem.EventNotificationSystem.Global.Unsubscribe<RegiterQuestTriggerMessage>(this);
        }
        
        /// <summary>
        /// The state object wraps the live list itself, not a copy, so it reflects any later
        /// changes to that list.
        /// </summary>
        private QuestUnlockDataState GetState()
        {
            var questUnlockDataState = new QuestUnlockDataState
            {
                QuestStartedOrPassedList = _questStartedOrPassedList
            };
            return questUnlockDataState;
        }
        
        /// <summary>
        /// Saves even when the ID was already recorded, so every start message causes a write.
        /// </summary>
        private void QuestStarted(string questID)
        {
            RemoveQuestUnlockData(questID);
            AddToQuestStartedOrPassed(questID);
            SaveState();
        }

        private void RemoveQuestUnlockData(string questID)
        {
            var questTriggerData = _questTriggerDataList.Find(
                questUnlock => questUnlock.QuestID.Equals(questID)
            );
            if (questTriggerData == null) return;
            _questTriggerDataList.Remove(questTriggerData);
        }

        /// <summary>
        /// Ignores an ID that is already present. For example, starting "q1" twice leaves a single
        /// "q1" in the list.
        /// </summary>
        private void AddToQuestStartedOrPassed(string questID)
        {
            if (_questStartedOrPassedList.Contains(questID)) return;
            
            _questStartedOrPassedList.Add(questID);
        }

        private void AddQuestTriggerData(TriggerStaticData triggerStaticData)
        {
            var questTriggerData = CreateQuestTriggerData(triggerStaticData);
            if (questTriggerData == null) return;
            _questTriggerDataList.Add(questTriggerData);
        }

        /// <summary>
        /// Returns null in four cases: the reaction is not a StartQuest, the quest is already
        /// pending, the quest has already started, or no usable unlock level is found.
        /// </summary>
        private QuestTriggerData CreateQuestTriggerData(TriggerStaticData triggerStaticData)
        {
            var startQuestTrigger = triggerStaticData.Reaction as StartQuest;
            if (startQuestTrigger == null)
            {
                if(_enableLog)
                    Debug.LogErrorFormat("[{0}] AddQuestTrigger - triggerStatic data did not contain necessary quest trigger data info", this.GetType().Name);
                return null;
            }
            
            var questID = startQuestTrigger.QuestName;

            // Checks for duplicates, so a second registration of the same quest cannot overwrite
            // or duplicate the first one.
            if (QuestTriggerDataAlreadyContains(questID)) return null;

            if (_questStartedOrPassedList.Contains(questID)) return null;

            var unlockLevel = GetUnlockLevel(triggerStaticData.Conditions);
            // A negative value means no qualifying condition was found. A CompletedLevelTrigger
            // whose own Level is negative is rejected in the same way.
            if (unlockLevel < 0)
            {
                if(_enableLog)
                    Debug.LogErrorFormat("[{0}] AddQuestTrigger - GetUnlockLevel did not contain unlock condition", this.GetType().Name);
                return null;
            }

            var questTriggerData = new QuestTriggerData(questID, unlockLevel);
            return questTriggerData;
        }

        /// <summary>
        /// Only the first condition whose type is QuestMain is considered. If that condition is a
        /// CompletedLevelTrigger, its Level is returned; otherwise the result is -1. For example,
        /// conditions [another type, QuestMain trigger with Level 12] give 12.
        /// </summary>
        private int GetUnlockLevel(List<TriggerCondition> triggerConditions)
        {
            var unlockLevel = -1;
            var completedLevelTrigger = triggerConditions.Find(
                triggerCondition => triggerCondition.ConditionType == TriggerConditionType.QuestMain
            );
            if (completedLevelTrigger is CompletedLevelTrigger levelTrigger)
            {
                unlockLevel = levelTrigger.Level;
            }
            return unlockLevel;
        }
        
        /// <summary>
        /// Scans the pending list in order, stopping at the first entry with a matching QuestID.
        /// </summary>
        private bool QuestTriggerDataAlreadyContains(string questID)
        {
            var questTriggerDataAlreadyContains = _questTriggerDataList.Any(
                questTriggerData => questTriggerData.QuestID.Equals(questID)
            );
            return questTriggerDataAlreadyContains;
        }
    }
}
