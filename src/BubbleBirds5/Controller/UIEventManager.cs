using System;
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Controller
{
    /// <summary>
    /// Reports the key presses the UI listens for (the back key) to the actions added for them.
    /// Each frame in which the back key (Escape) goes up, the KeyUp actions are called with it.
    /// </summary>
    public class UIEventManager : PermanentSingleton<UIEventManager>
    {
        public enum ActionId
        {
            KeyUp
        }

        private readonly Dictionary<ActionId, Action<KeyCode>> _actions = new Dictionary<ActionId, Action<KeyCode>>();

        /// <summary>
        /// Always false: no action marks a key as handled.
        /// </summary>
        public bool Handled
        {
            get { return false; }
        }

        public void AddAction(ActionId id, Action<KeyCode> action)
        {
            Action<KeyCode> current;
            _actions.TryGetValue(id, out current);
            _actions[id] = current + action;
        }

        public void RemoveAction(ActionId id, Action<KeyCode> action)
        {
            Action<KeyCode> current;
            if (_actions.TryGetValue(id, out current))
                _actions[id] = current - action;
        }

        private void Update()
        {
            Action<KeyCode> keyUp;
            if (Input.GetKeyUp(KeyCode.Escape) && _actions.TryGetValue(ActionId.KeyUp, out keyUp) && keyUp != null)
                keyUp(KeyCode.Escape);
        }
    }
}
