/*
 * Builds one LogMediator around the given filter, registers every output and then every provider
 * with it, and hands it back as an ILogMediator.
 */
using System.Collections.Generic;
using Melteria.Logger.Configuration.Model;
using Melteria.Logger.Logic;
using Melteria.Logger.Logic.LogOutput;
using Melteria.Logger.Logic.LogProvider;

namespace BubbleBirds5.Logger
{
    /// <summary>
    /// Joins the providers to the outputs through one mediator that applies the filter.
    /// </summary>
    public static class LoggerFabric
    {
        public static ILogMediator CreateLogger(LoggerConfigurationData config, ILogFilter logFilter, List<ILogProvider> providers, List<ILogOutput> outputs)
        {
            LogMediator mediator = new LogMediator(logFilter);

            // Outputs are registered before providers. Each list is walked in its own order, so an
            // empty list registers nothing and a null list throws at the foreach.
            foreach (ILogOutput output in outputs)
            {
                mediator.RegisterLogOutput(output);
            }

            foreach (ILogProvider provider in providers)
            {
                mediator.RegisterLogProvider(provider);
            }

            return mediator;
        }
    }
}
