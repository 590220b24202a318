using UnityEngine;

namespace Melteria.DeviceId
{
    /// <summary>
    /// Hands out the id of this device, the one the engine reports.
    /// </summary>
    public static class DeviceId
    {
        public static string GetId()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }
    }
}
