// Stand-in for the player's build and device settings: the folders and device id the player (or a test) gives the engine.
using System;
using System.IO;

namespace UnityEngine
{
    public static class EngineSettings
    {
        static string s_DataFolder;

        /// <summary>The data folder: Application.persistentDataPath, with PlayerPrefs and dataPath inside it.</summary>
        public static string DataFolder
        {
            get
            {
                if (s_DataFolder == null)
                    DataFolder = Path.Combine(Path.GetTempPath(), "bubble-player-data");
                return s_DataFolder;
            }
            set
            {
                s_DataFolder = Path.GetFullPath(value).Replace('\\', '/').TrimEnd('/');
                Directory.CreateDirectory(s_DataFolder);
                PlayerPrefs.Reload();
            }
        }

        /// <summary>The folder Resources.Load reads.</summary>
        public static string ResourcesFolder { get; set; }

        /// <summary>SystemInfo.deviceUniqueIdentifier.</summary>
        public static string DeviceId { get; set; }

        static EngineSettings()
        {
            ResourcesFolder = "src/Resources";
            DeviceId = "player-device";
        }
    }
}
