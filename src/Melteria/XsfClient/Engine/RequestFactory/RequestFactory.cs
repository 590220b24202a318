/*
 * Builds Request objects that share one coroutine handler. The URL must be non-empty. Null
 * parameter or header dictionaries are replaced with new empty ones, so a Request always has
 * non-null collections. This matters because Request.Send reads both counts to choose between GET
 * and POST.
 */
using System;
using System.Collections.Generic;
using Melteria.XsfClient.Engine.Requests;
using Melteria.XsfClient.Infrastructure.Async;

namespace Melteria.XsfClient.Engine.RequestFactory
{
    public class RequestFactory : IRequestFactory
    {
        private readonly ICoroutineHandler _coroutineManager;

        public RequestFactory(ICoroutineHandler coroutineManager)
        {
            _coroutineManager = coroutineManager;
        }
        
        public IRequest BuildRequest(string url, IDictionary<string, string> parameters = null, 
            Dictionary<string, string> headers = null, bool sendRawPostData = false)
        {
            if (string.IsNullOrEmpty(url))
            {
                // An empty string also throws ArgumentNullException here, not only null.
                throw new ArgumentNullException("url");
            }

            if (parameters == null)
            {
                parameters = new Dictionary<string, string>();
            }

            if (headers == null)
            {
                headers = new Dictionary<string, string>();
            }
            
            return new Request(url, parameters, headers, sendRawPostData, _coroutineManager);
        }
    }
}
