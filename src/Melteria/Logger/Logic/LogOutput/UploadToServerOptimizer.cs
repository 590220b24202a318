/*
 * Decides which log entries must be saved: only Assert, Exception and Error types return true, and
 * Log and Warning entries return false. Dispose has nothing to release.
 */
using System;
using Melteria.Logger.Logic.LogOutput;
using Melteria.Logger.Model;
using UnityEngine;

namespace Melteria.Logger.Logic.LogOutput
{
   public class UploadToServerOptimizer : MonoBehaviour, ILogSaveOptimizer 
   {
      public event EventHandler<SaveLog> OnNeedSaveLog;

      public bool NeedSaveLogs(LogData logData)
      {
         if (logData.Type == LogType.Assert || logData.Type == LogType.Exception || logData.Type == LogType.Error)
            return true;
         return false;
      }

      public void Dispose()
      {
      }
   }
}
