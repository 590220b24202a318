/*
 * Message with no data, used as a signal to check the event state.
 */
namespace QuestSystem.EventMessage
{
    public class CheckEventStateMessage 
    {
        public CheckEventStateMessage()
        {
        }
    }
}
