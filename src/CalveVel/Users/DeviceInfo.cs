using UnityEngine;

namespace CalveVel.Users
{
    /// <summary>
    /// Platform, model name and operating system of the device the game runs on.
    /// </summary>
    public class DeviceInfo
    {
        public string Platform { get; private set; }
        public string Name { get; private set; }
        public string OS { get; private set; }

        public static DeviceInfo Current
        {
            get
            {
                return new DeviceInfo
                {
                    Platform = UnityEngine.Application.platform.ToString(),
                    Name = SystemInfo.deviceModel,
                    OS = SystemInfo.operatingSystem
                };
            }
        }
    }
}
