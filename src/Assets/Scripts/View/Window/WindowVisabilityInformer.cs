/*
 * Records the last visibility state reported for each window type by listening for
 * WindowVisabilityMessage on the global notification system. BaseWindow posts Visible when Show
 * starts and Invisible when the window is deactivated. An instance subscribes itself as it is
 * built through Create, and callers then query it by window type.
 */
using System.Collections.Generic;
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.TriggerSystems.EventMessage;

namespace Assets.Scripts.View.Window
{
    public class WindowVisabilityInformer : IWindowVisabilityInformer, IHandleEventMessage<WindowVisabilityMessage>
    {
        private readonly Dictionary<WindowType, WindowVisabilityState> _windowVisabilityStates = new Dictionary<WindowType, WindowVisabilityState>();

        private WindowVisabilityInformer()
        {
            SubscribeToNotificationSystem();
        }

        public static IWindowVisabilityInformer Create()
        {
            return new WindowVisabilityInformer();
        }

        private void SubscribeToNotificationSystem()
        {
            EventNotificationSystem.EventNotificationSystem.Global.Subscribe<WindowVisabilityMessage>(this);
        }

        private void UnsubscribeToNotificationSystem()
        {
            EventNotificationSystem.EventNotificationSystem.Global.Unsubscribe<WindowVisabilityMessage>(this);
        }

        public WindowVisabilityState GetWindowVisabilityState(WindowType windowType)
        {
            // A type that has never posted a message reports None rather than throwing.
            var state = WindowVisabilityState.None;

            if (_windowVisabilityStates.ContainsKey(windowType))
            {
                state = _windowVisabilityStates[windowType];
            }
            return state;
        }

        public void Handle(object sender, WindowVisabilityMessage eventMessage)
        {
            // Only the latest message per type is kept, so Visible followed by Invisible leaves
            // Invisible. The first message for a type adds the entry.
            if (_windowVisabilityStates.ContainsKey(eventMessage.WindowType))
            {
                _windowVisabilityStates[eventMessage.WindowType] = eventMessage.WindowState;
            }
            else
            {
                _windowVisabilityStates.Add(eventMessage.WindowType, eventMessage.WindowState);
            }
        }
    }
}
