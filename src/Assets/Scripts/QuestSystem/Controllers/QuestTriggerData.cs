/*
 * A plain data holder that pairs a quest ID with the level its start trigger requires.
 */
namespace Assets.Scripts.QuestSystem.Controllers
{
    public class QuestTriggerData
    {
        public string QuestID;
        public int    UnlockLevel;

        public QuestTriggerData(string questID, int unlockLevel)
        {
            QuestID     = questID;
            UnlockLevel = unlockLevel;
        }
    }
}
