/*
 * Settings a logger reads: the IUMDClientIO to write through, a log directory, a UMDLoggingLevel
 * filter, and switches for file output and for appending.
 */
using Assets.SyleLin.Interfaces;

namespace Assets.SyleLin.Engine.DebugTools
{
    public interface IUMDLoggerOptions
    {
        IUMDClientIO ClientIO { get; }
        string LogsDir { get; }
        UMDLoggingLevel LoggingLevel { get; }
        bool AlwaysAppendLogFiles { get; }
        bool LogFileEnabled { get; }
    }
}
