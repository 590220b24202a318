/*
 * Bundles what a request module needs: a factory that builds requests, a storage that queues them,
 * and a logger.
 */
using Melteria.XsfClient.Engine.RequestFactory;
using Melteria.XsfClient.Engine.RequestsStorage;
using Melteria.XsfClient.Infrastructure.Logging;

namespace Melteria.XsfClient.Dependencies
{
    public interface IModuleDependencies
    {
        IRequestFactory RequestFactory { get; }
        IRequestStorage RequestStorage { get; }
        ILogger Logger { get; }
    }
}
