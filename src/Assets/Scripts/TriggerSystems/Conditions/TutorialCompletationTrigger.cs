/*
 * Condition on whether a named tutorial is completed, or not completed, as chosen by
 * CheckForComplete. It reads the tutorial manager from the game controller resolved at
 * construction. It checks again on each TutorialCompleteMessage.
 */
using Assets.Scripts.Core.Interfaces;
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.TriggerSystems.Base;
using Assets.Scripts.TutorialSystem.Base;
using BubbleBirds5.ServiceLocator;
using UnityEngine;

namespace Assets.Scripts.TriggerSystems.Conditions
{
    public class TutorialCompletationTrigger : TriggerCondition, IHandleEventMessage<TutorialCompleteMessage>
    {
        public string TutorialName;
        public bool CheckForComplete;

        private readonly ITutorialManager _tutorialManager;

        private bool _enableLog;

        protected TutorialCompletationTrigger()
        {
            // If no game controller is resolved, construction returns early and the tutorial
            // manager stays null.
            var gameController = ServiceLocator.Resolve<IGameController>();
            if(gameController == null) return;
            _tutorialManager = gameController.TutorialManager;

            if (_enableLog)
            {
                Debug.LogFormat("[{0}] Ctor - OK", GetType().Name);
            }
        }

        #region Events subscribe

        public override void Subscribe()
        {
            EventNotificationSystem.EventNotificationSystem.Global.Subscribe<TutorialCompleteMessage>(this);
        }

        public override void Unsubscribe()
        {
            EventNotificationSystem.EventNotificationSystem.Global.Unsubscribe<TutorialCompleteMessage>(this);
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

            var tutorialCompleted = _tutorialManager.IsTutorialCompleted(TutorialName);

            // With CheckForComplete true the condition is met only after the tutorial is done;
            // with false, only while it is not done.
            var result = tutorialCompleted == CheckForComplete;

            IsConditionCompleted = result;

            if (_enableLog)
            {
                Debug.LogFormat("[{0}] CheckConditionForCompletation - OK, tutorialName: {1}, checkForComplete: {2}, result: {3}", GetType().Name, 
                    TutorialName, CheckForComplete, result);
            }

            if (needRaiseEvent)
            {
                RaisedConditionTriggeredEvent();
            }
        }

        public void Handle(object sender, TutorialCompleteMessage eventMessage)
        {
            if (_enableLog)
            {
                Debug.LogFormat("[{0}] Handle<TutorialCompleteMessage> - OK, tutorialName: {1}", GetType().Name, eventMessage.TutorialName);
            }

            // Unlike the quest condition, this checks again for every completed tutorial, whatever
            // its name, and always asks the manager about the configured one.
            CheckConditionForCompletation(true);
        }

        #endregion
    }
}
