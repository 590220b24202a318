/*
 * Gives global static access to one storage object each for quests, chests, triggers and
 * tutorials. Each is exposed only through its IStorageManager interface, so the internal concrete
 * classes stay hidden from callers. Each property creates its storage on first read through the
 * matching Create factory and returns that same instance on every later read.
 */
using Assets.Scripts.Chests;
using Assets.Scripts.Chests.StaticData;
using Assets.Scripts.QuestSystem.State;
using Assets.Scripts.QuestSystem.StaticData;
using Assets.Scripts.TriggerSystems.Base;
using Assets.Scripts.TriggerSystems.StaticData;
using Assets.Scripts.TutorialSystem;
using Assets.Scripts.TutorialSystem.Base;
using Assets.Scripts.TutorialSystem.StaticData;

namespace Assets.Scripts.StorageManager
{
    using Serialization;

    public class StorageManager
    {
        /// <summary>
        /// These stay null until the matching property is first read; the properties are the only
        /// code here that fill them.
        /// </summary>
        private static QuestStorage _questStorage;
        private static ChestStorage _chestStorage;
        private static TriggerStorage _triggerStorage;
        private static TutorialStorage _tutorialStorage;
        
        public static IStorageManager<BaseParentalQuestStaticData, QuestStorageState> Quest
        {
            get
            {
                if (_questStorage is null)
                {
                    CreateQuestStorage();
                }
                return _questStorage;
            }
        }
        
        public static IStorageManager<ChestStaticData, ChestManagerStorageState> Chest
        {
            get
            {
                if (_chestStorage is null)
                {
                    CreateChestStorage();
                }
                return _chestStorage;
            }
        }
        
        public static IStorageManager<TriggerStaticData, TriggerManagerState> Trigger
        {
            get
            {
                if (_triggerStorage is null)
                {
                    CreateTriggerStorage();
                }
                return _triggerStorage;
            }
        }

        /// <summary>
        /// Follows the same lazy pattern; the tutorial storage keeps its state as StorageState.
        /// </summary>
        public static IStorageManager<TutorialStaticData, StorageState> Tutorial
        {
            get
            {
                if (_tutorialStorage is null)
                {
                    CreateTutorialStorage();
                }

                return _tutorialStorage;
            }
        }

        /// <summary>
        /// The Create helpers only assign their field, and each is called from its property only
        /// while that field is still null.
        /// </summary>
        private static void CreateQuestStorage()
        {
            _questStorage = QuestStorage.Create();
        }
        
        private static void CreateChestStorage()
        {
            _chestStorage = ChestStorage.Create();
        }
        
        private static void CreateTriggerStorage()
        {
            _triggerStorage = TriggerStorage.Create();
        }

        private static void CreateTutorialStorage()
        {
            _tutorialStorage = TutorialStorage.Create();

        }

    }
}
