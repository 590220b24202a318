/*
 * Reports a window's new visibility; WindowVisabilityTrigger checks again on it but queries the
 * informer instead of reading these fields.
 */
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.View.Window;

namespace Assets.Scripts.TriggerSystems.EventMessage
{
    public class WindowVisabilityMessage : EventMessageBase
    {
        public WindowType WindowType;
        public WindowVisabilityState WindowState;

        public WindowVisabilityMessage(WindowType windowType, WindowVisabilityState windowState)
        {
            WindowType = windowType;
            WindowState = windowState;
        }
    }
}
