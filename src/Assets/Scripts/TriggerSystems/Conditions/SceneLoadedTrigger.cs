/*
 * Condition met while the navigation manager reports the configured scene as current. It has no
 * scene event of its own. Instead it checks again on every CheckEventStateMessage, such as the one
 * CompletedLevelTrigger posts when its condition is met.
 */
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.TriggerSystems.Base;
using QuestSystem.EventMessage;
using UnityEngine;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;

namespace Assets.Scripts.TriggerSystems.Conditions
{
    public class SceneLoadedTrigger : TriggerCondition, IHandleEventMessage<CheckEventStateMessage>
    {
        public global::CalveVel.Application.TypeScenes Scene;

        private bool _enableLog;

        #region Events subscribe, Unsubscribe

        public override void Subscribe()
        {
            if (_enableLog)
            {
                Debug.LogFormat("[{0}] Subscribe - OK", GetType().Name);
            }
            EventNotificationSystem.EventNotificationSystem.Global.Subscribe<CheckEventStateMessage>(this);
        }

        public override void Unsubscribe()
        {
            if (_enableLog)
            {
                Debug.LogFormat("[{0}] Unsubscribe - OK", GetType().Name);
            }
            EventNotificationSystem.EventNotificationSystem.Global.Unsubscribe<CheckEventStateMessage>(this);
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

            // Without a navigation manager the check stops here. The condition stays unmet and no
            // triggered event is raised, even when needRaiseEvent is true.
            if(PermanentSingleton<NavigationManager>.Exist == false) return;

            var result = Scene == PermanentSingleton<NavigationManager>.Instance.CurrentTypeScene;

            IsConditionCompleted = result;

            if (_enableLog)
            {
                Debug.LogFormat("[{0}] CheckConditionForCompletation - OK, Scene: {1}, result: {2}", GetType().Name, Scene, result);
            }

            if (needRaiseEvent)
            {
                RaisedConditionTriggeredEvent();
            }
        }

        public void Handle(object sender, CheckEventStateMessage eventMessage)
        {
            // The message content is not read; any such message causes a full check.
            CheckConditionForCompletation(true);
        }

        #endregion
    }
}
