// Stand-in for Fabric's Crashlytics: logs the keys, user details, messages and exceptions it is given; reports nothing.
using UnityEngine;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        /// <summary>
        /// Keys only reach the Unity console here; Crashlytics itself attaches them to its later
        /// crash reports.
        /// </summary>
        public static void SetKeyValue(string key, string value)
        {
            Debug.LogFormat("[Crashlytics stand-in] {0} = {1}", key, value);
        }

        public static void SetUserIdentifier(string identifier)
        {
            Debug.LogFormat("[Crashlytics stand-in] user id = {0}", identifier);
        }

        public static void SetUserName(string name)
        {
            Debug.LogFormat("[Crashlytics stand-in] user name = {0}", name);
        }

        public static void Log(string message)
        {
            Debug.LogFormat("[Crashlytics stand-in] {0}", message);
        }

        public static void RecordCustomException(string name, string reason, string stackTraceString)
        {
            Debug.LogFormat("[Crashlytics stand-in] exception {0}: {1}\n{2}", name, reason, stackTraceString);
        }
    }
}
