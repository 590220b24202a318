using Melteria.Logger.Configuration.Model;
using Melteria.Logger.Logic.LogProvider;

namespace Melteria.Logger.Logic
{
    /// <summary>
    /// The game's own log provider, always active; stack traces are captured only when the config
    /// enables them and the filter accepts the log.
    /// </summary>
    public static class CustomLogProviderFabric
    {
        public static CustomLogProvider CreateLogProvider(LoggerConfigurationData config, ILogFilter logFilter)
        {
            CustomLogProvider provider = new CustomLogProvider(true);
            provider.SetStackTraceProvider(new StackTraceProvider(config.CustomProviderStackTraceEnable, logFilter));
            return provider;
        }
    }
}
