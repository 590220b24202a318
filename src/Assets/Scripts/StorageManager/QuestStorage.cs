/*
 * Points the shared storage base at quests: static files come from Resources/QuestStaticData, and
 * the encrypted state is saved as QuestState.json in the QuestState folder.
 */
using Assets.Scripts.QuestSystem.State;
using Assets.Scripts.QuestSystem.StaticData;

namespace Assets.Scripts.StorageManager
{
    internal class QuestStorage : BaseStorageManager<BaseParentalQuestStaticData, QuestStorageState>
    {
        public QuestStorage()
        {
            StaticDataFolder    = "QuestStaticData";
            PersistantDataFolder = "QuestData";
            PersistantStateFolder   = "QuestState";
            StateFileName = "QuestState";
        }

        public static QuestStorage Create()
        {
            return new QuestStorage();
        }
    }
}
