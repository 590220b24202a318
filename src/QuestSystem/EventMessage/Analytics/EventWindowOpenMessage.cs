/*
 * Sealed analytics message recording where an event window was opened from, stored as a string set
 * in the constructor.
 */
namespace QuestSystem.EventMessage.Analytics
{
    public sealed class EventWindowOpenMessage
    {
        public string WindowOpenEventSource { get; private set; }

        public EventWindowOpenMessage(string windowOpenEventSource)
        {
            WindowOpenEventSource = windowOpenEventSource;
        }
    }
}
