/*
 * Drives the quest window: it binds the view and the quest and chain informers, and shows the
 * window with optional force and parameters. It can hide the window, optionally raising an event,
 * clear its data or hide objectives, and it signals hiding or a request to show objective info.
 */
using System;
using Assets.Scripts.QuestSystem.Interfaces;
using Assets.Scripts.QuestSystem.View.Interfaces;
using Assets.Scripts.QuestSystem.View.View;

namespace Assets.Scripts.QuestSystem.View.Controllers
{
    public interface IQuestWindowController : IViewDisposable
    {
        void ShowWindow(bool force = false, object showParams = null);
        void HideWindow(bool needRiseEvent);
        void InitInformers(IParentalQuestInformer questInformer, IChainQuestInformer chainQuestInformer);
        void InitWindow(QuestWindowView questWindow);
        void ClearWindowData();
        event Action QuestWindowHideEvent;
        event Action<IQuestObjectiveInformer> ShowObjectiveInfoEvent;
        void HideObjectives();
    }
}
