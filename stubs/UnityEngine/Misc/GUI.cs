// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUISkin, GUIStyle, GUIStyleState, TextAnchor) and Gizmos: they
// keep their settings and draw nothing; a GUI button is never pressed.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        readonly GUIStyleState m_Normal = new GUIStyleState();

        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get { return m_Normal; } }
    }

    public sealed class GUISkin : Object
    {
        readonly GUIStyle m_Label = new GUIStyle();

        public GUIStyle label { get { return m_Label; } }
    }

    public class GUI
    {
        static readonly GUISkin s_Skin = new GUISkin();

        public static GUISkin skin { get { return s_Skin; } }

        public static bool Button(Rect position, string text)
        {
            return false;
        }
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }

    /// <summary>Stand-in for UnityEngine.Font: a font asset the code only asks to prepare characters.</summary>
    public sealed class Font : Object
    {
        public void RequestCharactersInTexture(string characters, int size)
        {
        }

        public void RequestCharactersInTexture(string characters)
        {
        }
    }
}
