/*
 * A Unity component that decides which entries trigger an immediate save. It raises OnNeedSaveLog
 * when the application loses focus, pauses or quits, so subscribers can flush their buffered logs
 * at those moments.
 */
using UnityEngine;
using Melteria.Logger.Model;

namespace Melteria.Logger.Logic.LogOutput
{
    /// <summary>
    /// Carries no data; the event itself is the signal.
    /// </summary>
    public class SaveLog : System.EventArgs
    {

    }

    public class LogSaveOptimizer : MonoBehaviour, ILogSaveOptimizer
    {

        private LogSaveState _state;

        public event System.EventHandler<SaveLog> OnNeedSaveLog;

        public LogSaveOptimizer()
        {
           

        }

        public void SetSaveState(LogSaveState state)
        {
            _state = state;
        }

        /// <summary>
        /// In the everything state, every entry triggers a save. Otherwise only Assert, Exception
        /// and Error do, and Log and Warning entries wait for the next lifecycle event.
        /// </summary>
        public bool NeedSaveLogs(LogData logData)
        {
            if (_state == LogSaveState.everything)
            {
                return true;
            }

            if (logData.Type == LogType.Assert || 
                logData.Type == LogType.Exception || 
                logData.Type == LogType.Error)
            {
                return true;
            }

            return false;
        }

        public void Dispose()
        {

        }
        
        /// <summary>
        /// Only losing focus raises the event; regaining it does nothing.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            if (!focus)
            {
                SendEvent();
            }
        }

        /// <summary>
        /// Only entering pause raises the event; resuming does nothing.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                SendEvent();
            }
        }

        private void OnApplicationQuit()
        {
            SendEvent();
        }

        /// <summary>
        /// The null check skips raising the event when nothing has subscribed.
        /// </summary>
        private void SendEvent()
        {
            if (OnNeedSaveLog != null)
            {
                OnNeedSaveLog(this, new SaveLog());
            }
        }

    }

}
