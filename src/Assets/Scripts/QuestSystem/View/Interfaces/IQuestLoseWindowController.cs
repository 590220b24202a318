/*
 * Binds a parental quest informer and the lose window view, and shows or hides that window.
 */
using Assets.Scripts.QuestSystem.Interfaces;
using Assets.Scripts.QuestSystem.View.View;

namespace Assets.Scripts.QuestSystem.View.Interfaces
{
    public interface IQuestLoseWindowController : IViewDisposable
    {
        void InitInformer(IParentalQuestInformer questInformer);
        void InitWindow(QuestLoseWindow questLoseWindow);
        void ShowWindow();
        void HideWindow();
    }
}
