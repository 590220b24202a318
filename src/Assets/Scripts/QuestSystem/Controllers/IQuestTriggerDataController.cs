/*
 * Reads quest unlock data: whether any quest is locked, and the data for a given quest ID or for
 * the first quest. The controller adds Init.
 */
namespace Assets.Scripts.QuestSystem.Controllers
{
    public interface IQuestTriggerDataController : IQuestTriggerDataInformer
    {
        void Init();
    }

    public interface IQuestTriggerDataInformer
    {
        bool IsAnyQuestLocked();
        QuestTriggerData GetQuestUnlockData(string questID);
        QuestTriggerData GetFirstUnlockData();
    }
}
