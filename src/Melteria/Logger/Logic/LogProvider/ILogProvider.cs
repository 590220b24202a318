/*
 * Log source with an active flag and a receive event that carries ReceivLog.
 */
using System;

namespace Melteria.Logger.Logic.LogProvider {
    public interface ILogProvider {
        bool IsActive { get; }
        event EventHandler<ReceivLog> OnReceiveLog;
    }
}
