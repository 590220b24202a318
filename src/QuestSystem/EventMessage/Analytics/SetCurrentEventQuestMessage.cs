/*
 * Analytics message carrying the numeric ID of the current event quest.
 */
namespace QuestSystem.EventMessage.Analytics
{
    public sealed class SetCurrentEventQuestMessage
    {
        public int QuestId;

        public SetCurrentEventQuestMessage(int questId)
        {
            QuestId = questId;
        }
    }
}
