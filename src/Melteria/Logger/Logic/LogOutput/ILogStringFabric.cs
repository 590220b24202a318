/*
 * Formats a log entry with its time into a string; LogSaveState offers normal or everything.
 */
using System;
using Melteria.Logger.Model;

namespace Melteria.Logger.Logic.LogOutput
{
    public enum LogSaveState
    {
        normal,
        everything
    }

    public interface ILogStringFabric
    {
        String CreateLog(DateTime time, LogData logData);
    }
}
