/*
 * Event message naming a completed quest. The name is a public field that can be changed.
 */
using Assets.Scripts.EventNotificationSystem;

namespace Assets.Scripts.QuestSystem.EventMessage
{
    public class QuestCompleteMessage : EventMessageBase
    {
        public string QuestName;
        
        public QuestCompleteMessage(string questName)
        {
            QuestName = questName;
        }
    }
}
