/*
 * Writes one log entry under a group name.
 */
using System;
using Melteria.Logger.Model;

namespace Melteria.Logger.Logic.LogOutput {
    public interface ILogOutput {
        void OutputLog(String group, LogData log);
    }
}
