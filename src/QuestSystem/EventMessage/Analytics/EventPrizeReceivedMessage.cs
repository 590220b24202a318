/*
 * Analytics message with no data, signalling that an event prize was received.
 */
namespace QuestSystem.EventMessage.Analytics
{
    public class EventPrizeReceivedMessage
    {
        public EventPrizeReceivedMessage()
        {
        }
    }
}
