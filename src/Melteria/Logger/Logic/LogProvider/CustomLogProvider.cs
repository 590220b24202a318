/*
 * Lets game code post its own log entries with an optional tag and sender object. Every public
 * Log, LogWarning, LogError and LogException overload, with or without a tag and with or without
 * format arguments, calls one private Log method with a matching Unity LogType. That method drops
 * the entry while the provider is inactive, strips one leading "#" from the tag and builds a
 * LogData. It attaches a stack trace and hands the entry to SendLog, which raises OnReceiveLog on
 * the base class. An optional stack trace provider decides whether a real trace is captured.
 */
using System;
using Melteria.Logger.Logic.LogProvider;
using Melteria.Logger.Model;
using UnityEngine;

namespace Melteria.Logger.Logic.LogProvider
{
   public class CustomLogProvider : LogProviderBase
   {
       private IStackTraceProvider _stackTraceProvider;
       private bool _isStackTraceEnable = false;
       /// <summary>
       /// Assigning IsActive through the base setter runs OnEnable only when the value changes from
       /// false to true.
       /// </summary>
       public CustomLogProvider(bool isActive)
       {
           IsActive = isActive;
       }

       /// <summary>
       /// Entries logged after this call use the new provider. Passing null brings back the empty
       /// trace.
       /// </summary>
       public void SetStackTraceProvider(IStackTraceProvider stackTraceProvider)
       {
           _stackTraceProvider = stackTraceProvider;
       }
       
       public void Log(string tag, object sender, string logMsg)
       {
           Log(tag, sender, LogType.Log, logMsg);
       }

       /// <summary>
       /// Overloads without a tag pass an empty string, which reaches LogData.Tag unchanged.
       /// </summary>
       public void Log(object sender, string logMsg)
       {
           Log(string.Empty, sender, LogType.Log, logMsg);
       }
      

       /// <summary>
       /// string.Format throws FormatException before anything is logged if logMsg refers to an
       /// argument index beyond the length of var.
       /// </summary>
       public void LogFormat(string tag, object sender, string logMsg, params object[] var)
       {
           Log(tag, sender, LogType.Log, string.Format(logMsg, var));
       }
       
       public void LogFormat(object sender, string logMsg, params object[] var)
       {
           Log(string.Empty, sender, LogType.Log, string.Format(logMsg, var));
       }
      
       
       public void LogWarning(string tag, object sender, string logMsg)
       {
           Log(tag, sender, LogType.Warning, logMsg);
       }
       
       public void LogWarning(object sender, string logMsg)
       {
           Log(string.Empty, sender, LogType.Warning, logMsg);
       }
      
       
       public void LogWarningFormat(string tag, object sender, string logMsg, params object[] var)
       {
           Log(tag, sender, LogType.Warning, string.Format(logMsg, var));
       }
       
       public void LogWarningFormat(object sender, string logMsg, params object[] var)
       {
           Log(string.Empty, sender, LogType.Warning, string.Format(logMsg, var));
       }
     
       
       
       public void LogError(string tag, object sender, string logMsg)
       {
           Log(tag, sender, LogType.Error, logMsg);
       }
       
       public void LogError(object sender, string logMsg)
       {
           Log(string.Empty, sender, LogType.Error, logMsg);
       }

       
       public void LogErrorFormat(string tag, object sender, string logMsg, params object[] var)
       {
           Log(tag, sender, LogType.Error, string.Format(logMsg, var));
       }
       
       public void LogErrorFormat(object sender, string logMsg, params object[] var)
       {
           Log(string.Empty, sender, LogType.Error, string.Format(logMsg, var));
       }
      
       
       
       public void LogException(string tag, object sender , string logMsg)
       {
           Log(tag, sender, LogType.Exception, logMsg);
       }
       
       public void LogException(object sender , string logMsg)
       {
           Log(string.Empty, sender, LogType.Exception, logMsg);
       }

       
       public void LogExceptionFormat(string tag, object sender, string logMsg, params object[] var)
       {
           Log(tag, sender, LogType.Exception, string.Format(logMsg, var));
       }
       
       public void LogExceptionFormat(object sender, string logMsg, params object[] var)
       {
           Log(string.Empty, sender, LogType.Exception, string.Format(logMsg, var));
       }
      
       
       private void Log(string tag, object sender, LogType type, string logMsg)
       {
           if (!IsActive)
               return;

           // tag must be non-null here or StartsWith throws. Only the first "#" is removed, so
           // "#net" becomes "net" and "##x" becomes "#x".
           if (tag.StartsWith("#"))
           {
               tag = tag.Remove(0, 1);
           } 

           var logData = new LogData()
           {
               Provider = this,
               Type = type,
               Message = logMsg,
               Tag = tag,
               Sender = sender
           };
           
           // With no provider set, the entry gets an empty string trace. Otherwise offset 4 skips
           // the StackTraceObj constructor, CreateStackTrace, this method and the public overload,
           // so the trace starts at the code that called the overload.
           var stackTrace = _stackTraceProvider == null ? new StackTraceStr(string.Empty) : (IStackTrace) _stackTraceProvider.CreateStackTrace(logData, 4);

           logData.StackTrace = stackTrace;
           SendLog(logData);
       }
   }
}
