/*
 * Formats one entry as a single pipe-separated line: frame, time, type, tag or sender type, and
 * message. The stack trace follows on later lines when present.
 */
using System;
using System.Threading;
using UnityEngine;
using Melteria.Logger.Model;

namespace Melteria.Logger.Logic.LogOutput
{

    public class LogStringFabric : ILogStringFabric
    {

        private const string TimeFormat = "HH.mm.ss.fff";
        /// <summary>
        /// Captured on the thread where the static fields are first initialized. Time.frameCount is
        /// read only on that thread, and entries from any other thread show frame 0.
        /// </summary>
        private static Thread mainThread = Thread.CurrentThread;
        public LogStringFabric()
        {

        }
        
        public string CreateLog(DateTime time, LogData logData)
        {
            // The separator newline is added only when there is a stack trace to follow the
            // message.
            string newLineStr = (logData.StackTrace.IsEmpty() ? string.Empty : "\n");
            string result = string.Format("{0:000000} | {1} | {2} | {3} | {4}{5}{6}", (Thread.CurrentThread != mainThread ? 0 : Time.frameCount),
                                                                                       time.ToString(TimeFormat), 
                                                                                       logData.Type, 
                                                                                       (String.IsNullOrEmpty(logData.Tag)  ? logData.Sender.GetType().Name : logData.Tag ),
                                                                                       logData.Message,
                                                                                       newLineStr,
                                                                                       logData.StackTrace.GetStackTrace());
            return result;
        }

    }

}
