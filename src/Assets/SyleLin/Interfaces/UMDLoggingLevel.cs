/*
 * Bit flags that choose which message kinds are logged. Values combine, for example All = 1|2|4 =
 * 7.
 */
using System;

namespace Assets.SyleLin.Interfaces
{
    [Flags]
    public enum UMDLoggingLevel
    {
        /// <summary>
        /// None is 0, so testing None with HasFlag always returns true.
        /// </summary>
        None = 0,
        Errors = 1,
        Warnings = 2,
        ErrorsAndWarnings = Errors | Warnings,
        Logs = 4,
        All = Errors | Warnings | Logs
    }
}
