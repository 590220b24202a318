/*
 * Declares DisposeView for controllers that release their view.
 */
namespace Assets.Scripts.QuestSystem.View.Interfaces
{
    public interface IViewDisposable
    {
        void DisposeView();
    }
}
