/*
 * Pairs an analytics logger with a data provider of the same value type. On LogEvent it asks the
 * provider for its id and parameters and passes them to the logger; the dictionary is built at
 * that call, not when Create runs.
 */
using System.Collections.Generic;

namespace CalveVel.Analitycs
{
    public class LogEventBuilder<T>
    {
        private readonly IAnalyticsEventLogger<T> _eventLogger;
        private IAnalyticsDataProvider<T> _analyticDataProvider;

        private LogEventBuilder(IAnalyticsEventLogger<T> eventLogger, IAnalyticsDataProvider<T> data)
        {
            _eventLogger = eventLogger;
            _analyticDataProvider = data;
        }

        public void LogEvent()
        {
            Dictionary<string, T> eventData = _analyticDataProvider.GetData();
            _eventLogger.LogEvent(_analyticDataProvider.EventId, eventData);
        }

        public static LogEventBuilder<T> Create(IAnalyticsEventLogger<T> eventLogger, IAnalyticsDataProvider<T> data)
        {
            return new LogEventBuilder<T>(eventLogger, data);
        }
    }
}
