/*
 * Creates a new UnityLogProvider on each call, passing true to its constructor.
 */
using Melteria.Logger.Configuration.Model;
using Melteria.Logger.Logic.LogProvider;

namespace Melteria.Logger.Logic
{

    public static class UnityLogProviderFabric
    {
        public static UnityLogProvider CreateLogProvider(LoggerConfigurationData config)
        {
            UnityLogProvider provider = new UnityLogProvider(true);
            return provider;
        }
    }

}
