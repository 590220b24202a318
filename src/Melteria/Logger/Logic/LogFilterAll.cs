/*
 * A pass-through filter that allows every log. The group is the tag, else the sender's short type
 * name, else the fixed "UnityTag" group that SaveFileLogOutput also pre-creates.
 */
using UnityEngine;
using Melteria.Logger.Model;

namespace Melteria.Logger.Logic
{
    public class LogFilterAll : ILogFilter
    {

        public LogFilterAll()
        {

        }

        public bool CanSendLog(object objSendLog)
        {
            return true;
        }

        public string GetGroupLogSender(object objSendLog)
        {
            // Short type name without the namespace, unlike LogFilter, which matches against the
            // full name.
            return objSendLog.GetType().Name;
        }

        public bool CanSendByLogData(LogData logData)
        {
            return true;
        }

        public string GetGroupByLogData(LogData logData)
        {

            if (!string.IsNullOrEmpty(logData.Tag))
            {
                return logData.Tag;
            }

            if (logData.Sender != null)
            {
                return GetGroupLogSender(logData.Sender);
            }
            // Used for entries with neither a tag nor a sender.
            return "UnityTag";
        }

        public bool CanSendByTag(string tag)
        {
            return true;
        }

        public string GetGroupByTag(string needTag)
        {
            return needTag;
        }
    }

}
