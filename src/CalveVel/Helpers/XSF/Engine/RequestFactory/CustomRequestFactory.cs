/*
 * Builds the request object for a full URL. A non-empty URL yields a CustomRequest, and null
 * parameters or headers are replaced by empty dictionaries. An empty URL is accepted only when
 * parameters hold remote_file_url, which becomes a CustomDataRequest downloading from that
 * address. Both kinds share the coroutine handler given at construction.
 */
using System;
using System.Collections.Generic;
using CalveVel.Helpers.XSF.Engine.Requests;
using Melteria.XsfClient.Engine.RequestFactory;
using Melteria.XsfClient.Engine.Requests;
using Melteria.XsfClient.Infrastructure.Async;

namespace CalveVel.Helpers.XSF.Engine.RequestFactory
{
	public class CustomRequestFactory : IRequestFactory
	{
		private readonly ICoroutineHandler _coroutineManager;

		public CustomRequestFactory(ICoroutineHandler coroutineManager)
		{
			_coroutineManager = coroutineManager;
		}

		public IRequest BuildRequest(string url, IDictionary<string, string> parameters = null, 
									 Dictionary<string, string> headers = null, bool sendRawPostData = false)
		{
			// An empty URL is how CustomXsfRequestFactory signals a file download; headers and
			// sendRawPostData are dropped on that path.
			if (string.IsNullOrEmpty(url))
			{
				if (parameters != null && parameters.ContainsKey("remote_file_url"))
					return new CustomDataRequest(parameters["remote_file_url"], parameters, _coroutineManager);
				
				// Throws for an empty URL with no remote_file_url.
				throw new ArgumentNullException("url");
			}

			if (parameters == null)
				parameters = new Dictionary<string, string>(0);

			if (headers == null)
				headers = new Dictionary<string, string>(0);

			return new CustomRequest(url, parameters, headers, sendRawPostData, _coroutineManager);
		}
	}
}
