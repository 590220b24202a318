/*
 * Declares a log filter. Given a sender object, log data or a tag, it decides whether a log may be
 * sent and returns the group it belongs to.
 */
using System;
using Melteria.Logger.Model;

namespace Melteria.Logger.Logic {
    public interface ILogFilter {
        bool CanSendLog(Object objSendLog);
        bool CanSendByLogData(LogData logData);
        bool CanSendByTag(string tag);
        string GetGroupLogSender(Object objSendLog);
        string GetGroupByLogData(LogData logData);
        string GetGroupByTag(string needTag);
    }
}
