/*
 * Filters UMD messages by the flag bits of the options' LoggingLevel, prints those that pass to
 * the Unity console and, when file logging is set up, appends them to a log file. The file is read
 * whole and rewritten whole for every message. Unless AlwaysAppendLogFiles is set, the first file
 * write after InitInstance drops the earlier contents.
 */
using System;
using System.Text;
using Assets.SyleLin.Interfaces;
using UnityEngine;

namespace Assets.SyleLin.Engine.DebugTools
{
    /// <summary>
    /// UMD's own log: messages pass the LoggingLevel of the options, go to the Unity console and,
    /// with LogFileEnabled, to umd.log in LogsDir through the client IO. Before InitInstance only
    /// errors are written.
    /// </summary>
    public static class UMDLogger
    {
        private const string LOG_FILE_NAME = "umd.log";

        private static IUMDLoggerOptions _options;
        /// <summary>
        /// When false, the next file write starts the file fresh instead of appending to it.
        /// </summary>
        private static bool _isFileCleared;

        public static void InitInstance(IUMDLoggerOptions options)
        {
            _options = options;
            _isFileCleared = options.AlwaysAppendLogFiles;
        }

        public static void Log(string message)
        {
            Write(UMDTlMessageLevel.Log, message);
        }

        public static void LogWarning(string message)
        {
            Write(UMDTlMessageLevel.Warning, message);
        }

        /// <summary>
        /// callerDepth names the method that many frames above the caller in the message; 0 names
        /// none.
        /// </summary>
        public static void LogError(string tag, string message, int callerDepth = 0)
        {
            if (callerDepth > 0)
            {
                // The +1 skips LogError's own frame, so a callerDepth of 1 names the frame one
                // above LogError's caller.
                var method = new System.Diagnostics.StackFrame(callerDepth + 1).GetMethod();
                if (method != null)
                {
                    message = string.Format("{0} ({1}.{2})", message, method.DeclaringType, method.Name);
                }
            }
            Write(UMDTlMessageLevel.Error, string.Format("{0} {1}", tag, message));
        }

        private static void Write(UMDTlMessageLevel level, string message)
        {
            // Before InitInstance only the Errors bit is set, so logs and warnings are dropped.
            var loggingLevel = _options != null ? _options.LoggingLevel : UMDLoggingLevel.Errors;
            switch (level)
            {
                case UMDTlMessageLevel.Log:
                    // A message dropped here never reaches the file either.
                    if ((loggingLevel & UMDLoggingLevel.Logs) == 0) return;
                    Debug.Log(message);
                    break;
                case UMDTlMessageLevel.Warning:
                    if ((loggingLevel & UMDLoggingLevel.Warnings) == 0) return;
                    Debug.LogWarning(message);
                    break;
                default:
                    if ((loggingLevel & UMDLoggingLevel.Errors) == 0) return;
                    Debug.LogError(message);
                    break;
            }

            WriteToFile(level, message);
        }

        private static void WriteToFile(UMDTlMessageLevel level, string message)
        {
            if (_options == null || !_options.LogFileEnabled || _options.ClientIO == null || string.IsNullOrEmpty(_options.LogsDir))
            {
                return;
            }

            try
            {
                var io = _options.ClientIO;
                if (!io.DirectoryExists(_options.LogsDir))
                {
                    io.CreateDirectory(_options.LogsDir);
                }

                var path = string.Format("{0}/{1}", _options.LogsDir, LOG_FILE_NAME);
                var text = new StringBuilder();
                // With _isFileCleared false, the old text is not read, so the write below replaces
                // it.
                if (_isFileCleared && io.FileExists(path))
                {
                    text.Append(Encoding.UTF8.GetString(io.ReadAllBytes(path)));
                }
                // From here on, every write appends to what the file holds.
                _isFileCleared = true;

                text.AppendFormat("{0:yyyy-MM-dd HH:mm:ss} {1}: {2}\n", DateTime.Now, level, message);
                io.WriteAllBytes(path, Encoding.UTF8.GetBytes(text.ToString()));
            }
            catch (Exception ex)
            {
                // A file failure only prints a warning straight to the console, bypassing Write,
                // and is never thrown to the caller.
                Debug.LogWarning(string.Format("UMD log file error: {0}", ex.Message));
            }
        }
    }
}
