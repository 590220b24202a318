/*
 * Drives the early news window: it binds the view, sets its title from an unlock level, and shows
 * or hides the window.
 */
using Assets.Scripts.QuestSystem.View.Interfaces;
using Assets.Scripts.QuestSystem.View.View;

namespace Assets.Scripts.QuestSystem.View.Controllers
{
    public interface IQuestEarlyNewsWindowController : IViewDisposable
    {
        void InitWindow(QuestEarlyNewsWindow window);
        void InitTitle(int unlockLevel);
        void ShowWindow();
        void HideWindow();
    }
}
