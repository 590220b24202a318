/*
 * Mutable record of one log entry: its source provider, stack trace, optional sender, Unity log
 * type, message and tag. The type defaults to Log, and the message and tag default to empty.
 */
using System;
using Melteria.Logger.Logic.LogProvider;
using UnityEngine;

namespace Melteria.Logger.Model
{
    public sealed class LogData
    {
        public ILogProvider Provider;
        public IStackTrace StackTrace;
        public object Sender;
        public LogType Type = LogType.Log;
        public string Message = string.Empty;
        public string Tag = string.Empty;
    }
}
