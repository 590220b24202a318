/*
 * Common base for log sources. It tracks an active flag whose changes run the OnEnable and
 * OnDisable hooks, and lets subclasses publish LogData through OnReceiveLog, wrapped in a
 * ReceivLog with an empty group.
 */
using System;
using Melteria.Logger.Model;

namespace Melteria.Logger.Logic.LogProvider
{
    public abstract class LogProviderBase : ILogProvider
    {
        public event EventHandler<ReceivLog> OnReceiveLog;
        private bool _isActive;
        
        public bool IsActive
        {
            get { return _isActive; }
            // The hooks run only on a real change, so setting the same value twice does not
            // subscribe or unsubscribe twice.
            protected set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    if (_isActive)
                        OnEnable();
                    else
                        OnDisable();
                }
            }
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected void SendLog(LogData log)
        {
            if (OnReceiveLog != null && !OnReceiveLog.Equals(null))
                OnReceiveLog(this, new ReceivLog(){LogMsg = log});
        }

       
        
        protected virtual void OnEnable(){}
        protected virtual void OnDisable(){}
    }
}
