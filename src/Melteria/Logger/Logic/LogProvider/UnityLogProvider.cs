/*
 * Turns each message Unity reports through Application.logMessageReceived into a LogData and
 * forwards it through SendLog. Activating the provider subscribes the handler. Deactivating it,
 * through Dispouse or the finalizer, unsubscribes it. The tag comes from a leading "#word" in the
 * message, otherwise from the default Unity group.
 */
using System;
using Melteria.Logger.Model;
using UnityEngine;
using Melteria.Logger.Configuration.Model;

namespace Melteria.Logger.Logic.LogProvider
{
    public class UnityLogProvider : LogProviderBase 
    {
        public UnityLogProvider(bool isActive)
        {
            IsActive = isActive;
        }
        
        ~UnityLogProvider()
        {
            IsActive = false;
        }
        
        public void Dispouse()
        {
            IsActive = false;
        }

        /// <summary>
        /// Runs from the base IsActive setter only on a change from false to true, so the handler
        /// is attached once.
        /// </summary>
        protected override void OnEnable()
        {
            Application.logMessageReceived += HandleLog;
            base.OnEnable();
        }

        protected override  void OnDisable()
        {
            Application.logMessageReceived -= HandleLog;
            base.OnDisable();
        }
        
        private void HandleLog(string logMsg, string stackTrace, LogType type)
        {
            if (!IsActive)
                return;
            
            var logData = new LogData()
            {
                Provider = this,
                Type = type,
                Message = logMsg,
                StackTrace = new StackTraceStr(stackTrace),
                Tag = GetTagFromMessage(logMsg),
                Sender = null,
            };
            
            SendLog(logData);
        }


        /// <summary>
        /// Examples: "#net timeout" gives "net", "#abc" with no space reads to the end and gives
        /// "abc", and "a #b" does not start with "#" and gives the default group.
        /// </summary>
        private string GetTagFromMessage(string msg)
        {
            var indexOf = msg.IndexOf("#");
            if (indexOf == 0)
            {
                indexOf++;
                var nextIndexOf = msg.IndexOf(" ", indexOf);
              
                if (nextIndexOf < 0)
                {
                    nextIndexOf = msg.Length;
                }

                var count = nextIndexOf - indexOf;
                // "#", "# msg" and "#x" give a count of 0, 0 and 1, so a tag needs at least two
                // characters or the default group is used.
                if (count < 2)
                    return LoggerSettings.DEFAULT_UNITY_GROUP;
                var tag = msg.Substring(indexOf, count);
                return tag;
            }

            return LoggerSettings.DEFAULT_UNITY_GROUP;
        }
    }
}
