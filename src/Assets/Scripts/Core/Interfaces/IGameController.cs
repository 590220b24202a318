/*
 * Declares Init plus read-only access to the game's subsystems: the quest, chest, trigger and
 * tutorial managers, the quest view controller and quest notification, the window visibility
 * informer, the quest chest keeper and the quest trigger data controller. Callers can reach all of
 * them through one object.
 */
using Assets.Scripts.Chests;
using Assets.Scripts.QuestSystem;
using Assets.Scripts.QuestSystem.Controllers;
using Assets.Scripts.QuestSystem.Interfaces;
using Assets.Scripts.QuestSystem.View.Interfaces;
using Assets.Scripts.TriggerSystems.Base;
using Assets.Scripts.TutorialSystem.Base;
using Assets.Scripts.View.Window;

namespace Assets.Scripts.Core.Interfaces
{
    public interface IGameController
    {
        void Init();

        IQuestManager QuestManager { get; }
        IChestManager ChestManager { get; }
        ITriggerManager TriggerManager { get; }
        ITutorialManager TutorialManager { get; }
        IQuestViewController QuestViewController { get; }
        IQuestNotification QuestNotification { get; }
        IWindowVisabilityInformer WindowVisabilityInformer { get; }
        IQuestChestKeeper QuestChestKeeper { get; }
        IQuestTriggerDataController QuestTriggerDataController { get; }

    }
}
