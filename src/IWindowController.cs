using UnityEngine;
using CalveVel.Helpers.Singleton;
using Assets.Scripts.View.Window;

/// <summary>
/// The part of WindowController that other code is given.
/// </summary>
public interface IWindowController
{
    void Show<T>(DefaultWindowParam param) where T : MonoBehaviour, IBaseWindow;

    void HideAll();
}
