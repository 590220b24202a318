using System;
using System.Collections.Generic;
using Assets.SyleLin.Const;
using Assets.SyleLin.Interfaces.StandartEvents;

namespace Assets.SyleLin.Interfaces
{
    /// <summary>
    /// Main API interface
    /// </summary>
    public interface IUMD
    {
        /// <summary>
        /// Logs the event.
        /// </summary>
        /// <param name="eventType">Event type.</param>
        void LogEvent(string eventType);

        /// <summary>
        /// Logs the event.
        /// </summary>
        /// <param name="eventType">Event type.</param>
        void LogEvent(UMDDefaultEventTypes eventType);

        /// <summary>
        /// Logs the event.
        /// </summary>
        /// <param name="eventType">Event type.</param>
        /// <param name="parameters">Event parameters.</param>
        void LogEvent(string eventType, Dictionary<string, object> parameters);

        /// <summary>
        /// Logs the event.
        /// </summary>
        /// <param name="eventType">Event type.</param>
        /// <param name="parameters">Event parameters.</param>
        void LogEvent(UMDDefaultEventTypes eventType, Dictionary<string, object> parameters);

        /// <summary>
        /// Logs the event.
        /// </summary>
        /// <param name="mdEvent">Event.</param>
        void LogEvent(IUMDBaseEvent mdEvent);

        /// <summary>
        /// Logs the event.
        /// </summary>
        /// <param name="eventType">Event type.</param>
        /// <param name="mdEventArgs">Event arguments.</param>
        void LogEvent(UMDDefaultEventTypes eventType, IUMDBaseEventArgs mdEventArgs);

        /// <summary>
        /// Logs the etalon event.
        /// <b>
        /// Only for debugging and testing purposes.
        /// Please, never use this method for production environment.
        /// </b>
        /// </summary>
        void LogEtalonEvent();

        /// <summary>
        /// Gets the query count.
        /// </summary>
        /// <value>The query count.</value>
        int QueryCount { get; }
        /// <summary>
        /// Raised when the analytics session changes.
        /// </summary>
        event EventHandler SessionChanged;
    }
}
