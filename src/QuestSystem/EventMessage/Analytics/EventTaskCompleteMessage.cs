/*
 * Analytics message carrying the index of a completed event task, set in the constructor.
 */
namespace QuestSystem.EventMessage.Analytics
{
    public class EventTaskCompleteMessage
    {
        public int TaskIndex { get; private set; }

        public EventTaskCompleteMessage(int taskIndex)
        {
            TaskIndex = taskIndex;
        }
    }
}
