/*
 * Event message reporting how many electro birds were collected, stored in a mutable public field.
 */
using Assets.Scripts.EventNotificationSystem;

namespace Assets.Scripts.QuestSystem.EventMessage
{
    public class CollectElectroBirdEventMessage : EventMessageBase
    {
        public int Count;
        public CollectElectroBirdEventMessage(int count)
        {
            Count = count;
        }
    }
}
