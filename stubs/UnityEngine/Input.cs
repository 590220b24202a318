// Stand-in for UnityEngine.Input: mouse and keys fed by the player (stubs/Player) between frames.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32,
        M = 109,
        Q = 113,
        R = 114,
        KeypadMinus = 269,
        KeypadPlus = 270,
        LeftControl = 306
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static readonly List<KeyValuePair<KeyCode, bool>> s_Queued = new List<KeyValuePair<KeyCode, bool>>();
        static bool s_Mouse;
        static bool s_MouseDown;
        static bool s_MouseUp;
        static bool? s_QueuedMouse;

        public static Vector3 mousePosition { get; private set; }

        public static bool multiTouchEnabled { get; set; }

        public static int touchCount
        {
            // Always 0 here, whereas Unity returns the number of current touches.
            get { return 0; }
        }

        public static bool GetMouseButton(int button)
        {
            // Only button 0 is tracked here; Unity also reports buttons 1 and 2.
            return button == 0 && s_Mouse;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_MouseDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && s_MouseUp;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Down.Contains(key);
        }

        public static bool GetKeyDown(string name)
        {
            KeyCode key;
            // Takes KeyCode names in any case and returns false for unknown ones; Unity uses names
            // such as "left ctrl" and throws ArgumentException on unknown ones.
            return Enum.TryParse(name, true, out key) && GetKeyDown(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return s_Up.Contains(key);
        }

        /// <summary>Moves the mouse (screen pixels); the player calls it between frames.</summary>
        public static void SetMouse(float x, float y)
        {
            mousePosition = new Vector3(x, y, 0f);
        }

        /// <summary>Presses or releases the left mouse button from the next frame on.</summary>
        public static void QueueMouseButton(bool pressed)
        {
            s_QueuedMouse = pressed;
        }

        /// <summary>Presses or releases a key from the next frame on.</summary>
        public static void QueueKey(KeyCode key, bool pressed)
        {
            s_Queued.Add(new KeyValuePair<KeyCode, bool>(key, pressed));
        }

        internal static void BeginFrame()
        {
            if (s_QueuedMouse.HasValue)
            {
                s_MouseDown = s_QueuedMouse.Value && !s_Mouse;
                s_MouseUp = !s_QueuedMouse.Value && s_Mouse;
                s_Mouse = s_QueuedMouse.Value;
                s_QueuedMouse = null;
            }
            foreach (KeyValuePair<KeyCode, bool> k in s_Queued)
            {
                if (k.Value && s_Held.Add(k.Key))
                    s_Down.Add(k.Key);
                else if (!k.Value && s_Held.Remove(k.Key))
                    s_Up.Add(k.Key);
            }
            s_Queued.Clear();
        }

        internal static void EndFrame()
        {
            s_MouseDown = false;
            s_MouseUp = false;
            s_Down.Clear();
            s_Up.Clear();
        }
    }
}
