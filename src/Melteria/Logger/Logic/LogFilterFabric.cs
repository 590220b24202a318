using Melteria.Logger.Configuration.Model;

namespace Melteria.Logger.Logic
{
    /// <summary>
    /// With OutputAllLog every log passes; otherwise only logs whose tag, sender or stack trace
    /// matches one of the selected tags.
    /// </summary>
    public static class LogFilterFabric
    {
        public static ILogFilter CreateLogFilter(LoggerConfigurationData config)
        {
            if (config.OutputAllLog)
            {
                return new LogFilterAll();
            }

            LogFilter filter = new LogFilter();
            filter.AddTags(config.AllSelectedTags);
            return filter;
        }
    }
}
