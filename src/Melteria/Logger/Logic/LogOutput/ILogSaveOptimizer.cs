/*
 * Decides for each log entry whether logs need saving, raises OnNeedSaveLog carrying SaveLog data,
 * and can be disposed.
 */
using System;
using Melteria.Logger.Model;

namespace Melteria.Logger.Logic.LogOutput
{
    public interface ILogSaveOptimizer
    {
        event EventHandler<SaveLog> OnNeedSaveLog;

        bool NeedSaveLogs(LogData logData);

        void Dispose();
    }
}
