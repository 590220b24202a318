/*
 * Tracks which triggers are running and which are finished, and keeps both across sessions. The
 * constructor creates a trigger controller, listens for its completion event and subscribes to
 * StartTriggerMessage on the global bus. Init then loads saved state, registers again the triggers
 * that were in processing, and posts start messages for the built-in initial triggers. A start
 * message is ignored if its name is already completed; otherwise the trigger's static data is
 * loaded and handed to the controller. When the controller reports a trigger's conditions met, its
 * name joins the completed list and the controller drops it, and Pause writes both back to
 * storage.
 */
using Assets.Scripts.Core.Interfaces;
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.StorageManager;
using Assets.Scripts.TriggerSystems.Conditions;
using Assets.Scripts.TriggerSystems.EventMessage;
using Assets.Scripts.TriggerSystems.Factory;
using System.Collections.Generic;
using Assets.Scripts.TriggerSystems.StaticData;

namespace Assets.Scripts.TriggerSystems.Base
{
    public class TriggerManager : ITriggerManager, IHandleEventMessage<StartTriggerMessage>, IApplicationPauseable
    {
        #region Const - Consants

        /// <summary>
        /// Names of the triggers posted on every Init; Handle drops any of them whose name is
        /// already in the completed list.
        /// </summary>
        private const string FIRST_EVENT_TUTORIAL_1_TRIGGER = "FirstEventQuestTutorial_1_trigger";
        private const string FIRST_EVENT_TUTORIAL_2_TRIGGER = "FirstEventQuestTutorial_2_trigger";
        private const string FIRST_EVENT_QUEST_TRIGGER = "FirstEventQuestTrigger";

        #endregion
        

        /// <summary>
        /// Names of finished triggers, checked before any start request is honoured and saved by
        /// Pause. CompleteTrigger adds a given name only once.
        /// </summary>
        private readonly List<string> _completedTriggerList = new List<string>();

        #region Fields

        private readonly ITriggerController _triggerController;

        #endregion

        #region Ctor

        public TriggerManager()
        {
            // The controller is created before the subscriptions below, because
            // SubscribeToTriggerController attaches to this instance's event.
            _triggerController = TriggerFactory.Controllers.CreateTriggerController();

            SubscribeToTriggerController();
            // Subscribing here, before Init, is what lets the start messages posted by
            // AddInitialTriggers reach Handle.
            SubscribeTriggerManager();
        }

        #endregion

        #region Public methods

        public void Init()
        {
            // Saved state is applied before the initial triggers are posted, so the completed list
            // is filled in time for Handle to skip triggers finished in an earlier session.
            TriggerManagerState state = LoadTriggerManagerState();
            InitTriggerManager(state);
            AddInitialTriggers();
        }

        public void Pause()
        {
            // The state is rebuilt from the live completed list and the controller's current state
            // at each pause.
            SaveTriggerManagerState();
        }

        #endregion

        #region Handlers

        public void Handle(object sender, StartTriggerMessage eventMessage)
        {
            // A completed trigger is never started again; any other name goes straight to
            // registration.
            if (IsTriggerCompleted(eventMessage.TriggerName)) return;
            RegisterTrigger(eventMessage.TriggerName);
        }

        #endregion

        #region Private methods

        private void InitTriggerManager(TriggerManagerState state)
        {
            // With no saved state nothing is cleared, so the manager keeps whatever it already
            // holds.
            if (state == null) return;
            _completedTriggerList.Clear();
            _completedTriggerList.AddRange(state.CompletedTriggerList);

            // Completed names are applied even when the controller part is missing; only the
            // re-registration of in-progress triggers is skipped.
            if (state.TriggerControllerState == null) return;
            foreach (var triggerName in state.TriggerControllerState.TriggersInProcessingList)
            {
                // Each in-progress trigger is registered again by reloading its static data by
                // name.
                RegisterTrigger(triggerName);
            }
        }

        private TriggerManagerState GetState()
        {
            TriggerControllerState triggerControllerState = _triggerController.GetState();
            // CompletedTriggerList refers to the live list rather than a copy, so later
            // completions also change this state object.
            TriggerManagerState state = new TriggerManagerState
            {
                CompletedTriggerList = _completedTriggerList,
                TriggerControllerState = triggerControllerState
            };
            return state;
        }

        private TriggerStaticData LoadStaticData(string triggerName)
        {
            TriggerStaticData staticData = StorageManager.StorageManager.Trigger.LoadStaticData(triggerName);

            return staticData;
        }

        private void SaveTriggerManagerState()
        {
            TriggerManagerState state = GetState();
            StorageManager.StorageManager.Trigger.SaveStateToFile(state);
        }

        private TriggerManagerState LoadTriggerManagerState()
        {
            return StorageManager.StorageManager.Trigger.LoadStateFromFile();
        }

        #endregion

        #region Completation methods 

        private bool IsTriggerCompleted(string triggerName)
        {
            return _completedTriggerList.Contains(triggerName);
        }

        #endregion

        #region Register trigger methods

        private void RegisterTrigger(string triggerName)
        {
            // A name with no static data is ignored without error.
            TriggerStaticData staticData = LoadStaticData(triggerName);
            if (staticData != null)
            {
                // Quest triggers are also announced on the global bus, before the controller gets
                // them, with the same static data object.
                if (staticData.Trigger == TriggerType.Quest)
                {
                    EventNotificationSystem.EventNotificationSystem.Global.Post(this, new RegiterQuestTriggerMessage(staticData));
                }

                _triggerController.RegisterTrigger(staticData);
            }
        }

        #endregion

        #region TriggerController methods

        private void SubscribeToTriggerController()
        {
            _triggerController.OnTriggerCompletedEvent += OnTriggerConditionCompleteHandler;
        }

        private void UnsubscribeFromTriggerController()
        {
            _triggerController.OnTriggerCompletedEvent -= OnTriggerConditionCompleteHandler;
        }

        #endregion

        #region OnTriggerCompletedEvent

        /// <summary>
        /// Completion is recorded before removal, so the name is already in the completed list when
        /// the controller drops the trigger.
        /// </summary>
        private void OnTriggerConditionCompleteHandler(TriggerStaticData staticData)
        {
            CompleteTrigger(staticData.Name);
            _triggerController.RemoveTrigger(staticData);
        }

        #endregion

        #region CompleteTrigger methods

        private void CompleteTrigger(string triggerName)
        {
            if (!IsTriggerCompleted(triggerName))
            {
                _completedTriggerList.Add(triggerName); 
            }
        } 

        #endregion

        #region Notifications methods

        private void SubscribeTriggerManager()
        {
            EventNotificationSystem.EventNotificationSystem.Global.Subscribe<StartTriggerMessage>(this);
        }

        private void UnsubscribeTriggerManager()
        {
            EventNotificationSystem.EventNotificationSystem.Global.Unsubscribe<StartTriggerMessage>(this);
        }

        #endregion

        #region TryAddTrigger methods

        private void AddTutorialTriggers()
        {
            EventNotificationSystem.EventNotificationSystem.Global.Post(this, new StartTriggerMessage(FIRST_EVENT_TUTORIAL_1_TRIGGER));
            EventNotificationSystem.EventNotificationSystem.Global.Post(this, new StartTriggerMessage(FIRST_EVENT_TUTORIAL_2_TRIGGER));
        }

        private void AddFirstEventQuestTrigger()
        {
            EventNotificationSystem.EventNotificationSystem.Global.Post(this, new StartTriggerMessage(FIRST_EVENT_QUEST_TRIGGER));
        }

        private void AddInitialTriggers()
        {
            // The quest trigger is posted before the two tutorial triggers. All three go through
            // the global bus, so Handle's completion check applies to them.
            AddFirstEventQuestTrigger();
            AddTutorialTriggers();
        }

        #endregion
    }
}
