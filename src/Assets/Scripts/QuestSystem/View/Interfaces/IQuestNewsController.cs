/*
 * Binds a chest informer and a parental quest informer to the news window view, shows or hides the
 * window, and signals when it hides.
 */
using System;
using Assets.Scripts.Chests.Interfaces;
using Assets.Scripts.QuestSystem.Interfaces;
using Assets.Scripts.QuestSystem.View.View;

namespace Assets.Scripts.QuestSystem.View.Interfaces
{
    public interface IQuestNewsController : IViewDisposable
    {
        void InitInformers(IChestInformer chestInformer, IParentalQuestInformer questInformer);
        void InitWindow(QuestNewsWindow questNewsWindow);
        void ShowWindow();
        void HideWindow();
        event Action NewsWindowHideEvent;
    }
}
