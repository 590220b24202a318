/*
 * Carries the name of a started quest. QuestTriggerDataController uses that name to clear the
 * quest's pending unlock and save it.
 */
using Assets.Scripts.EventNotificationSystem;

namespace Assets.Scripts.QuestSystem.EventMessage
{
    public class ConditionQuestStartEventMessage: EventMessageBase
    {
        public readonly string QuestName;
        
        public ConditionQuestStartEventMessage(string questName)
        {
            QuestName = questName;
        }
    }
}
