using Assets.SyleLin.Interfaces;

namespace Assets.SyleLin.Engine.Interfaces
{
    public interface IUMDLoggerOptions
    {
        IUMDClientIO ClientIO { get; }
        string LogsDir { get; }
        UMDLoggingLevel LoggingLevel { get; }
        /// <summary>
        /// If False clears log file before first write in last app launch. Intended for dev. Set to True on release.
        /// </summary>
        bool AlwaysAppendLogFiles { get; }
        bool LogFileEnabled { get; }
    }
}
