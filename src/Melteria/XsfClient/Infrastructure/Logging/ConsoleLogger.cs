/*
 * Writes each log message to the Unity console through Debug.Log.
 */
using UnityEngine;

namespace Melteria.XsfClient.Infrastructure.Logging
{
    internal class ConsoleLogger : ILogger
    {
        public void Log(string msg)
        {
            Debug.Log(msg);
        }
    }
}
