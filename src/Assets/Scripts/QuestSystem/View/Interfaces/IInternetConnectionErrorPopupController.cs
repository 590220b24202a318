/*
 * Binds, shows and hides the internet connection error popup, with view disposal inherited from
 * IViewDisposable.
 */
using Assets.Scripts.QuestSystem.View.View;

namespace Assets.Scripts.QuestSystem.View.Interfaces
{
    public interface IInternetConnectionErrorPopupController : IViewDisposable
    {
        void InitWindow(InternetConnectionErrorPopup internetConnectionErrorPopup);

        void ShowWindow();

        void HideWindow();
    }
}
