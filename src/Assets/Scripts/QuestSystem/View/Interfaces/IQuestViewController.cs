/*
 * Disposable root of the quest views, with Init and access to the news, location, quest window,
 * objective hint, lose window, connection error, chest reward and early news controllers. It also
 * raises events asking for the chain quest reward, the chest reward or chest opening.
 */
using System;
using Assets.Scripts.Chests.View;
using Assets.Scripts.QuestSystem.View.Controllers;

namespace Assets.Scripts.QuestSystem.View.Interfaces
{
    public interface IQuestViewController : IDisposable
    {
        void Init();
        IQuestNewsController QuestNewsController { get; }
        IQuestViewOnLocationController ViewOnLocationController { get; }
        IQuestWindowController QuestWindowController { get; }
        IQuestObjectiveHintController QuestObjectiveHintController { get; }
        IQuestLoseWindowController QuestLoseWindowController { get; }
        IInternetConnectionErrorPopupController InternetConnectionErrorPopupController { get; }
        IChestRewardWindowController RewardWindowController { get; }
        IQuestEarlyNewsWindowController QuestEarlyNewsWindowController { get; }
        event Action NeedGetChainQuestRewardEvent;
        event Action NeedGetChestRewardEvent;
        event Action NeedOpenChestEvent;
    }
}
