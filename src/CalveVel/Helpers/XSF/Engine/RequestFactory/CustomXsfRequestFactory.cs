/*
 * Maps a protocol name onto a URL under the server address and passes it to another factory, with
 * special routes for versioned calls, file downloads and Graph API calls.
 */
using System.Collections.Generic;
using Melteria.XsfClient.Engine.RequestFactory;
using Melteria.XsfClient.Engine.Requests;

namespace CalveVel.Helpers.XSF.Engine.RequestFactory
{
	public class CustomXsfRequestFactory : IRequestFactory
	{
		private readonly string _serverUrl;
		private readonly string _serverVersion;
		private readonly IRequestFactory _requestFactory;

		public CustomXsfRequestFactory(string serverUrl, IRequestFactory requestFactory, string serverVersion = "")
		{
			_serverUrl = serverUrl;
			_requestFactory = requestFactory;
			_serverVersion = serverVersion;
		}

		public IRequest BuildRequest(string protocol, IDictionary<string, string> parameters = null, 
									 Dictionary<string, string> headers = null, bool sendRawPostData = false)
		{
			// The version segment is added only for ask, ask_and_compare and do, and only when a
			// version is set; with ServerUrl S and version V, "ask" becomes S/ask/V. The default
			// "" leaves every protocol unversioned.
			if (!string.IsNullOrEmpty(_serverVersion))
			{
				if (protocol.Equals("ask") || protocol.Equals("ask_and_compare") || protocol.Equals("do"))
				{
					return _requestFactory.BuildRequest(
						$"{_serverUrl}/{protocol}/{_serverVersion}",
						parameters,
						headers,
						sendRawPostData
					);
				}
			}

			if (!string.IsNullOrEmpty(protocol))
			{
				// download_file with remote_file_url passes a null URL so the inner factory builds
				// a file download; sendRawPostData is not passed. Without that key, the request
				// falls through to the plain S/download_file URL.
				if (protocol.Equals("download_file") && parameters != null)
				{
					if (parameters.ContainsKey("remote_file_url"))
						return _requestFactory.BuildRequest(
							null,
							parameters,
							headers
						);
				}
				else if (protocol.Equals("fbgraphapi") && parameters != null)
				{
					// The fb_request_params value becomes the path after S/fbgraphapi, so "me"
					// gives S/fbgraphapi/me; no parameters or headers are sent.
					if (parameters.ContainsKey("fb_request_params"))
						return _requestFactory.BuildRequest($"{_serverUrl + "/fbgraphapi"}/{parameters["fb_request_params"]}");
				}
			}

			// Default route: S/protocol, so "time" gives S/time.
			return _requestFactory.BuildRequest(
				$"{_serverUrl}/{protocol}",
				parameters,
				headers,
				sendRawPostData
			);
		}
	}
}
