using Assets.Scripts.View.Window;

namespace CalveVel.Helpers.Singleton
{
    /// <summary>
    /// What UIController and WindowController call on a window (BaseWindow implements it).
    /// </summary>
    public interface IBaseWindow
    {
        bool IsShow { get; }

        void OnInit();

        void Show(DefaultWindowParam data);

        void Hide();

        void OnDestroy();
    }
}
