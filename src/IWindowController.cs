// Stand-in for the game's missing IWindowController: the part of WindowController that other code is given.
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Assets.Scripts.View.Window;

public interface IWindowController
{
    void Show<T>(DefaultWindowParam param) where T : MonoBehaviour, IBaseWindow;

    void HideAll();
}
