/*
 * Bundles the request factory, request storage and logger given at construction and exposes them
 * read-only, so a module can receive all three through one object. Nothing is checked for null,
 * and each getter returns exactly what was passed.
 */
using Melteria.XsfClient.Engine.RequestFactory;
using Melteria.XsfClient.Engine.RequestsStorage;
using Melteria.XsfClient.Infrastructure.Logging;

namespace Melteria.XsfClient.Dependencies
{
    public class ModuleDependencies : IModuleDependencies
    {

        private readonly IRequestFactory _requestFactory;
        
        private readonly IRequestStorage _requestStorage;

        private readonly ILogger _logger;


        public ModuleDependencies(IRequestFactory requestFactory, IRequestStorage requestStorage, ILogger logger)
        {
            _requestFactory = requestFactory;
            _requestStorage = requestStorage;
            _logger = logger;
        }

        public ILogger Logger => _logger;

        public IRequestFactory RequestFactory => _requestFactory;

        public IRequestStorage RequestStorage => _requestStorage;
    }
}
