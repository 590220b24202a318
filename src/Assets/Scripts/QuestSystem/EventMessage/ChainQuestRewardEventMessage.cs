/*
 * Carries no data. BaseQuestRewardApplier posts it after a ruby reward finishes applying.
 */
using Assets.Scripts.EventNotificationSystem;

namespace Assets.Scripts.QuestSystem.EventMessage
{
    public class ChainQuestRewardEventMessage : EventMessageBase
    {
        public ChainQuestRewardEventMessage()
        {
        }
    }
}
