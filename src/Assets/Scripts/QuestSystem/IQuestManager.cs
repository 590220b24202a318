/*
 * Declares the quest manager contract, which reacts to pause, has Init, exposes the parental quest
 * controller, and reports whether its storage exists and whether a named quest is completed. It
 * also defines the objective, quest state and manager state enums used across the quest system.
 */
using Assets.Scripts.Core.Interfaces;
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.QuestSystem.Interfaces;
using Assets.Scripts.Serialization;

namespace Assets.Scripts.QuestSystem
{
    public interface IQuestManager : IApplicationPauseable
    {
        IParentalQuestController QuestController { get; }
        /// <summary>
        /// Если StorageManager == null, то работаем без сохранения и StorageFile не существует
        /// </summary>
        bool IsParentalStorageExist { get; }

        void Init();

        bool IsQuestCompleted(string questName);
    }

    public enum ObjectiveTypes
    {
        None = 0,
        CollectCollorBird = 1,
        CollectElectroBird = 2
    }

    public enum QuestStates
    {
        Open = 0,
        Completed = 1,
        Closed = 2
    }

    public enum QuestManagerState
    {
        None = 0,
        InProgress = 1,
        Waiting = 2
    }
}
