/*
 * Builds a URL from the server address and a protocol name, then passes it to an inner factory.
 * When a server version is set, only "ask", "ask_and_compare" and "do" also get the version
 * appended, so "srv" with "ask" and version "2" gives "srv/ask/2". Every other protocol, and any
 * protocol when no version is set, gives "srv/protocol".
 */
using System;
using System.Collections.Generic;

using Melteria.XsfClient.Engine.Requests;

namespace Melteria.XsfClient.Engine.RequestFactory
{
    public class XsfRequestFactory : IRequestFactory
    {
        private readonly string _serverUrl;
        private readonly string _serverVersion;
        private readonly IRequestFactory _requestFactory;

        public XsfRequestFactory(string serverUrl, IRequestFactory requestFactory, string serverVersion = "")
        {
            _serverUrl = serverUrl;
            _requestFactory = requestFactory;
            _serverVersion = serverVersion;
        }

        public IRequest BuildRequest(string protocol, IDictionary<string, string> parameters = null,
            Dictionary<string, string> headers = null, bool sendRawPostData = false)
        {
            if (!string.IsNullOrEmpty(_serverVersion))
            {
                // The comparison is exact and case-sensitive, and protocol must be non-null here.
                if (protocol.Equals("ask") || protocol.Equals("ask_and_compare") || protocol.Equals("do"))
                {
                    return _requestFactory.BuildRequest(string.Format("{0}/{1}/{2}", _serverUrl, protocol, _serverVersion), parameters, headers, sendRawPostData);
                }
            }
            
            return _requestFactory.BuildRequest(string.Format("{0}/{1}", _serverUrl, protocol), parameters, headers, sendRawPostData);
        }
    }
}
