/*
 * Captures a full stack trace only when traces are enabled, a filter is present, and that filter
 * accepts either the entry's sender or its tag. In every other case it returns an empty string
 * trace.
 */
using Melteria.Logger.Model;

namespace Melteria.Logger.Logic.LogProvider
{
   public class StackTraceProvider : IStackTraceProvider
   {
      private ILogFilter _logFilter;
      private bool _isStackTraceEnable;

      public StackTraceProvider(bool isStackTraceEnable, ILogFilter logFilter)
      {
         _logFilter = logFilter;
         _isStackTraceEnable = isStackTraceEnable;
      }
      public IStackTrace CreateStackTrace(LogData logData, int stackOffset)
      {
         var isCanBuildStackTrace = _isStackTraceEnable && _logFilter != null && (_logFilter.CanSendLog(logData.Sender) || _logFilter.CanSendByTag(logData.Tag));
         if (isCanBuildStackTrace)
            return new StackTraceObj(stackOffset);
         return new StackTraceStr(string.Empty);
      }
   }
}
