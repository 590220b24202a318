/*
 * Builds a request for a URL. The parameters and headers are optional and default to null, and
 * sendRawPostData defaults to false.
 */
using System.Collections.Generic;
using Melteria.XsfClient.Engine.Requests;

namespace Melteria.XsfClient.Engine.RequestFactory
{
    public interface IRequestFactory
    {
        IRequest BuildRequest(string url, IDictionary<string, string> parameters = null,
                              Dictionary<string, string> headers = null, bool sendRawPostData = false);
    }
}
