/*
 * Condition on whether a named quest is completed, or not completed, as chosen by
 * CheckForComplete. It asks the quest manager resolved at construction. It checks again whenever a
 * QuestCompleteMessage for the same quest name arrives.
 */
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.QuestSystem;
using Assets.Scripts.QuestSystem.EventMessage;
using Assets.Scripts.TriggerSystems.Base;
using BubbleBirds5.Controller;
using BubbleBirds5.ServiceLocator;
using UnityEngine;

namespace Assets.Scripts.TriggerSystems.Conditions
{
    public class QuestCompletationTrigger : TriggerCondition, IHandleEventMessage<QuestCompleteMessage>
    {
        /// <summary>
        /// True means the condition holds once the quest is completed; false means it holds only
        /// while the quest is not completed.
        /// </summary>
        public bool CheckForComplete;
        public string QuestName;

        private readonly IQuestManager _questManager;

        private bool _enableLog;

        protected QuestCompletationTrigger()
        {
            // Resolved once when the condition object is built, so the quest manager must already
            // be registered with the service locator by then.
            _questManager = ServiceLocator.Resolve<IQuestManager>();
        }

        #region Events subscribe

        public override void Subscribe()
        {
            if (_enableLog)
            {
                Debug.LogFormat("[{0}] Subscribe - OK", GetType().Name);
            }
            EventNotificationSystem.EventNotificationSystem.Global.Subscribe<QuestCompleteMessage>(this);
        }

        public override void Unsubscribe()
        {
            if (_enableLog)
            {
                Debug.LogFormat("[{0}] Unsubscribe - OK", GetType().Name);
            }
            EventNotificationSystem.EventNotificationSystem.Global.Unsubscribe<QuestCompleteMessage>(this);
        }

        #endregion

        #region Overrides of TriggerCondition

        /// <summary>
        /// Check for being fulfilled by the trigger condition
        /// </summary>
        public override void CheckConditionForCompletation(bool needRaiseEvent = true)
        {
            IsConditionTriggered = false;
            IsConditionCompleted = false;

            var questCompleted = _questManager.IsQuestCompleted(QuestName);

            // Example: with CheckForComplete false and the quest not yet done, false == false
            // gives a met condition.
            var result = questCompleted == CheckForComplete;

            IsConditionCompleted = result;

            if (_enableLog)
            {
                Debug.LogFormat(
                    "[{0}] CheckConditionForCompletation - OK, CheckForComplete: {1}, questName: {2} questCompleted: {3}",
                    GetType().Name, CheckForComplete, QuestName, questCompleted);
            }

            if (needRaiseEvent)
            {
                RaisedConditionTriggeredEvent();
            }
        }

        public void Handle(object sender, QuestCompleteMessage eventMessage)
        {
            if (_enableLog)
            {
                Debug.LogFormat("[{0}] Handle - OK", GetType().Name);
            }

            // Messages for other quests are ignored. Only a name that matches exactly by string
            // Equals causes a new check.
            if(eventMessage.QuestName.Equals(QuestName)) {
                CheckConditionForCompletation(true);
            }
        }

        #endregion
    }
}
