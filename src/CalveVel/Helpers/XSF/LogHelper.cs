using BubbleBirds5.Logger;
using CalveVel.Helpers.Singleton;
using UnityEngine;

namespace CalveVel.Helpers.XSF
{
    /// <summary>
    /// Writes through the game logger once LoggerController has one, else to the Unity console.
    /// </summary>
    public static class LogHelper
    {
        public static void LogFormat(object sender, string format, params object[] args)
        {
            if (PermanentSingleton<LoggerController>.Exist && PermanentSingleton<LoggerController>.Instance.Logger != null)
            {
                PermanentSingleton<LoggerController>.Instance.Logger.LogFormat(sender, format, args);
            }
            else
            {
                Debug.LogFormat(format, args);
            }
        }
    }
}
