/*
 * Builds a SaveFileLogOutput wired to a LogStringFabric formatter and to a LogSaveOptimizer on a
 * new persistent GameObject, taking enablement, save state and session limit from config. A null
 * config gives a disabled output that still has a formatter and optimizer, with normal save state
 * and a one-session limit.
 */
using UnityEngine;
using Melteria.Logger.Configuration.Model;
using Melteria.Logger.Logic.LogOutput;

namespace Melteria.Logger.Logic
{
    public static class SaveFileLogFabric
    {

        public static SaveFileLogOutput CreateLogOutputs(LoggerConfigurationData config, string logFilePath, int currentSession)
        {
            SaveFileLogOutput result = new SaveFileLogOutput(config != null && config.IsSaveToFileEnable, logFilePath, currentSession);

            ILogStringFabric logMsgFabric = new LogStringFabric();
            // The formatter is set before any log arrives; this call also creates the "UnityTag"
            // group's item.
            result.SetLogStringFabric(logMsgFabric);

            GameObject logOptimizerObj = new GameObject("LogOptimizer");
            var optimizer = logOptimizerObj.AddComponent<LogSaveOptimizer>();
            // The object survives scene loads, so focus, pause and quit events keep triggering
            // saves.
            Object.DontDestroyOnLoad(logOptimizerObj);

            result.SetLogSaveOptimizer(optimizer);
                      
            if (config != null)
            {
                optimizer.SetSaveState(config.SaveState);
                // Deletes folders of sessions beyond the configured count right away.
                result.SetMaxCountLogSession(config.SessionLogsMaxCount);
            }
            else
            {
                optimizer.SetSaveState(LogSaveState.normal);
                result.SetMaxCountLogSession(1);
            }

            return result;
        }

    }

}
