/*
 * Builds a stack trace for log data, given an int stack offset.
 */
using Melteria.Logger.Model;

namespace Melteria.Logger.Logic.LogProvider {
    public interface IStackTraceProvider {
        IStackTrace CreateStackTrace(LogData logData, int stackOffset);
    }
}
