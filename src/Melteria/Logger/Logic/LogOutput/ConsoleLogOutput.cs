/*
 * Echoes log entries to the Unity console at their matching severity while the output is active,
 * passing over entries from UnityLogProvider.
 */
using System;
using Melteria.Logger.Model;
using Melteria.Logger.Logic.LogProvider;
using UnityEngine;

namespace Melteria.Logger.Logic.LogOutput
{

    public class ConsoleLogOutput : LogOutputBase
    {

        private bool _isActive;

        public ConsoleLogOutput(bool isActive)
        {
            _isActive = isActive;
        }

        public override void OutputLog(string group, LogData log)
        {
            if (!_isActive)
            {
                return;
            }

            // Only entries from providers other than UnityLogProvider are printed.
            if (log.Provider is UnityLogProvider)
            {
                return;
            }

            switch (log.Type)
            {
                // Assert entries are not printed.
                case LogType.Assert:
                    break;
                case LogType.Error:
                    Debug.LogError(log.Message);
                    break;
                case LogType.Exception:
                    // Only the message text goes into the new Exception passed to the console.
                    Debug.LogException(new Exception(log.Message));
                    break;
                case LogType.Log:
                    Debug.Log(log.Message);
                    break;
                case LogType.Warning:
                    Debug.LogWarning(log.Message);
                    break;
                default:
                    break;
            }
        }

    }

}
