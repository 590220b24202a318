// Stand-in for UnityEngine.SystemInfo and UnityEngine.Screen: the device the player pretends to be.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return EngineSettings.DeviceId; }
        }

        /// <summary>
        /// Model, name and type are fixed here; Unity reports those of the real device.
        /// </summary>
        public static string deviceModel
        {
            get { return "Player"; }
        }

        public static string operatingSystem
        {
            get { return System.Environment.OSVersion.VersionString; }
        }

        public static string deviceName
        {
            get { return "player"; }
        }

        public static DeviceType deviceType
        {
            get { return DeviceType.Desktop; }
        }
    }

    public static class Screen
    {
        public static int width
        {
            get { return 720; }
        }

        public static int height
        {
            get { return 1280; }
        }
    }
}
