using UnityEngine;

namespace Melteria.DebugConfig
{
    public static class Consts
    {
        /// <summary>
        /// The file in the persistent data folder where the last debug config from the server is
        /// kept.
        /// </summary>
        public static string DefaultPath
        {
            get { return string.Format("{0}/debug_config.json", Application.persistentDataPath); }
        }
    }
}
