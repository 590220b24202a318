/*
 * Analytics message recording whether an event was passed; the value is set once in the
 * constructor.
 */
namespace QuestSystem.EventMessage.Analytics
{
    public class EventCompleteMessage
    {
        public bool EventPassed { get; private set; }
        
        public EventCompleteMessage(bool eventPassed)
        {
            EventPassed = eventPassed;
        }
    }
}
