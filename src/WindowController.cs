/*
 * Tracks the window currently shown and a stack of ShowWindowData, so a window can open over
 * another and later be restored with its saved parameters. Show looks the window up through
 * UIController, hides the current window if it differs, pushes the new entry and shows it.
 * ShowPrevious pops the current entry and re-shows the entry beneath it. Init must run before Show
 * so the UIController is set.
 */
using UnityEngine;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.Controller;
using System.Collections.Generic;
using Assets.Scripts.View.Window;

public class WindowController : Singleton<WindowController>, IWindowController
{
    public class ShowWindowData
    {
        public IBaseWindow Window;
        public DefaultWindowParam Params;
    }

    BubbleBirds5.Controller.UIController _uiController;

    ShowWindowData _currentWindowData;
    Stack<ShowWindowData> _stackWindow = new Stack<ShowWindowData>();

    public override void Init()
    {
        Constructor(Singleton<BubbleBirds5.Controller.UIController>.Instance);
        base.Init();
    }

    public void Constructor(BubbleBirds5.Controller.UIController uiController)
    {
        _uiController = uiController;
    }

    public IBaseWindow GetCurrentWindow()
    {
        return _currentWindowData == null ? null : _currentWindowData.Window;
    }
    public void HideAll()
    {
        if (_currentWindowData != null)
        {
            _currentWindowData.Window.Hide();
            _currentWindowData = null;
        }
        // Clears the whole history, so a later ShowPrevious has nothing to restore.
        _stackWindow.Clear();
    }
    public void Show<T>(DefaultWindowParam param) where T : MonoBehaviour, IBaseWindow
    {
        T windowPrefabComponent = _uiController.Get<T>();
        // A failed lookup only logs, and current window and stack stay as they were.
        if (windowPrefabComponent != null)
        {
            bool isSameWindow = false;
            if (_currentWindowData != null)
            {
                if (windowPrefabComponent != _currentWindowData.Window)
                {
                    _currentWindowData.Window.Hide();
                }
                else
                {
                    isSameWindow = true;
                }
            }

            // Showing the already current window pushes nothing, so repeated calls keep one stack
            // entry whose Params stay the first ones. BaseWindow.Show still stores the new param
            // before returning early.
            if (!isSameWindow)
            {
                _currentWindowData = new ShowWindowData { Window = windowPrefabComponent, Params = param };
                _stackWindow.Push(_currentWindowData);
            }

            windowPrefabComponent.Show(param);
        }
        else
        {
            Debug.LogErrorFormat("Error Show window {0}", typeof(T));
        }
    }

    public void Hide()
    {
        HideCurrentWindow();
    }

    public void ShowPrevious()
    {
        HideCurrentWindow();
        // Example: stack [A, B] with B current. B is popped and hidden, A is peeked and shown with
        // its saved Params, and A stays on the stack as the current entry.
        ShowWindowData previousWindow = _stackWindow.Count > 0 ? _stackWindow.Peek() : null;
        if (previousWindow != null)
        {
            previousWindow.Window.Show(previousWindow.Params);
            _currentWindowData = previousWindow;
        }
    }

    private void HideCurrentWindow()
    {
        if (_currentWindowData != null)
        {
            ShowWindowData currentWindow = _stackWindow.Count > 0 ? _stackWindow.Peek() : null;
            // Pops only when the current entry is on top, so an entry that is not on top is left
            // in the stack.
            if (currentWindow == _currentWindowData)
            {
                _stackWindow.Pop();
            }
            _currentWindowData.Window.Hide();
            _currentWindowData = null;
        }
    }
}
