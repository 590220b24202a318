// Stand-in for UnityEngine.Application: paths under the player's data folder, platform facts, Quit, OpenURL and the log event.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        static LogCallback s_LegacyCallback;

        [Obsolete("Application.RegisterLogCallback is deprecated. Use Application.logMessageReceived instead.")]
        public static void RegisterLogCallback(LogCallback handler)
        {
            s_LegacyCallback = handler;
        }

        internal static bool HasLogHandlers
        {
            get { return logMessageReceived != null || s_LegacyCallback != null; }
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            LogCallback legacy = s_LegacyCallback;
            try
            {
                if (handler != null)
                    handler(condition, stackTrace, type);
                if (legacy != null)
                    legacy(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.Out.WriteLine("[Exception] in a log handler: " + e);
            }
        }

        public static string persistentDataPath
        {
            get { return EngineSettings.DataFolder; }
        }

        public static string dataPath
        {
            get { return EngineSettings.DataFolder + "/Assets"; }
        }

        public static string streamingAssetsPath
        {
            get { return dataPath + "/StreamingAssets"; }
        }

        /// <summary>
        /// This and the two properties after it return fixed values in this stub, while Unity
        /// reports the platform actually running, the system's language and the real network state.
        /// </summary>
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static int targetFrameRate { get; set; }

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            EngineLoop.QuitRequested = true;
        }

        /// <summary>
        /// Only logs the address; Unity opens it.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }
    }
}
