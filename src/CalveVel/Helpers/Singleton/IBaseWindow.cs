// Stand-in for the game's missing IBaseWindow: what UIController and WindowController call on a window (BaseWindow implements it).
using Assets.Scripts.View.Window;

namespace CalveVel.Helpers.Singleton
{
    public interface IBaseWindow
    {
        bool IsShow { get; }

        void OnInit();

        void Show(DefaultWindowParam data);

        void Hide();

        void OnDestroy();
    }
}
