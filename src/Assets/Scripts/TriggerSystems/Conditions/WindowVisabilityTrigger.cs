/*
 * Condition met when the configured window is in the configured visibility state. The current
 * state comes from the window visibility informer held by the game controller, read at
 * construction. Each WindowVisabilityMessage prompts a fresh query of that informer.
 */
using Assets.Scripts.Core.Interfaces;
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.TriggerSystems.Base;
using Assets.Scripts.TriggerSystems.EventMessage;
using Assets.Scripts.View.Window;
using BubbleBirds5.ServiceLocator;
using UnityEngine;

namespace Assets.Scripts.TriggerSystems.Conditions
{
    public class WindowVisabilityTrigger : TriggerCondition, IHandleEventMessage<WindowVisabilityMessage>
    {
        public WindowType Window;
        public WindowVisabilityState WindowState;

        /// <summary>
        /// Stays null if no game controller is resolved during construction.
        /// </summary>
        private IWindowVisabilityInformer _windowVisabilityInformer;

        private bool _enableLog;

        protected WindowVisabilityTrigger()
        {
            var gameController = ServiceLocator.Resolve<IGameController>();
            if(gameController == null) return;
            _windowVisabilityInformer = gameController.WindowVisabilityInformer;

            if (_enableLog)
            {
                Debug.LogFormat("[{0}] Ctor - OK", GetType().Name);
            }
        }

        #region Events subscribe

        public override void Subscribe()
        {
            EventNotificationSystem.EventNotificationSystem.Global.Subscribe<WindowVisabilityMessage>(this);
        }

        public override void Unsubscribe()
        {
            EventNotificationSystem.EventNotificationSystem.Global.Unsubscribe<WindowVisabilityMessage>(this);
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

            var windowState = _windowVisabilityInformer.GetWindowVisabilityState(Window);

            // The message that prompted the check is not compared here; the informer's current
            // answer for Window decides the result.
            var result = windowState == WindowState;

            IsConditionCompleted = result;

            if (_enableLog)
            {
                Debug.LogFormat("[{0}] CheckConditionForCompletation - OK, Window: {1}, state: {2}, result: {3}", GetType().Name,
                    Window, WindowState, result);
            }

            if (needRaiseEvent)
            {
                RaisedConditionTriggeredEvent();
            }
        }

        public void Handle(object sender, WindowVisabilityMessage eventMessage)
        {
            if (_enableLog)
            {
                Debug.LogFormat("[{0}] Handle<WindowVisabilityMessage> - OK, Window: {1}, state: {2}", GetType().Name, eventMessage.WindowType, eventMessage.WindowState);
            }

            // Every visibility message causes a new check, including messages about other windows.
            CheckConditionForCompletation(true);
        }

        #endregion
    }
}
