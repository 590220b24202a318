/*
 * Exception that records a URL which needed authorization. Message is always built from the stored
 * URL as "Request to {url} requires authorization!". The URL is null, and formats as empty, unless
 * the url constructor was used.
 */
using System;
using System.Runtime.Serialization;

namespace Melteria.XsfClient.Exceptions
{
    [Serializable]
    public class RequestNotAuthorizedException : Exception
    {
        private readonly string _url;

        public RequestNotAuthorizedException(string url)
        {
            _url = url;
        }

        public RequestNotAuthorizedException() { }
        public RequestNotAuthorizedException(string message, Exception innerException) : base(message, innerException) { }
        protected RequestNotAuthorizedException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public override string Message
        {
            get { return string.Format("Request to {0} requires authorization!", _url); }
        }
    }
}
