/*
 * Log and LogWarning both hand the message to Write, which adds the tag and sends warnings to
 * Debug.LogWarning and any other level to Debug.Log.
 */
using UnityEngine;

namespace Assets.UnityCrossPromoPELVINO.Engine.DebugTools
{
    /// <summary>
    /// Cross-promo messages to the Unity console, each marked with the "#UCP" tag.
    /// </summary>
    public static class UCP_TaggedLoger
    {
        private const string TAG = "#UCP";

        public static void Log(string message)
        {
            Write(TlMessageLevel.Log, message);
        }

        public static void LogWarning(string message)
        {
            Write(TlMessageLevel.Warning, message);
        }

        private static void Write(TlMessageLevel level, string message)
        {
            // The tag and the message are joined by one space, so "banner cached" is printed as
            // "#UCP banner cached".
            string text = string.Format("{0} {1}", TAG, message);
            if (level == TlMessageLevel.Warning)
            {
                Debug.LogWarning(text);
            }
            else
            {
                Debug.Log(text);
            }
        }
    }
}
