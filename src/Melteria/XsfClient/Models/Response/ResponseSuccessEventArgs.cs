/*
 * Event data for a successful request. It holds the response body text and the response headers,
 * both set once in the constructor.
 */
using System;
using System.Collections.Generic;

namespace Melteria.XsfClient.Models.Response
{
    public class ResponseSuccessEventArgs : EventArgs
    {
        public readonly string ResponseText;
        public readonly IDictionary<string, string> ResponseHeaders;

        public ResponseSuccessEventArgs(string responseText, IDictionary<string, string> responseHeaders)
        {
            ResponseText = responseText;
            ResponseHeaders = responseHeaders;
        }
    }
}
