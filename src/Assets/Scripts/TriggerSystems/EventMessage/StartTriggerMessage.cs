/*
 * Asks TriggerManager to start the named trigger, unless that name is already completed.
 */
using Assets.Scripts.EventNotificationSystem;

namespace Assets.Scripts.TriggerSystems.EventMessage
{
    public class StartTriggerMessage : EventMessageBase
    {
        public string TriggerName;

        public StartTriggerMessage(string triggerName)
        {
            TriggerName = triggerName;
        }
    }
}
