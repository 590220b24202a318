using System;

/// <summary>
/// Http result contains response type (OK or Error), recieved string, exception for errors,
/// and client requests object, that was sent earlier with the request
/// </summary>
namespace CalveVel.Helpers.Http
{
    /// <summary>
    /// Outcome passed to request callbacks, carrying the caller's object back unchanged.
    /// </summary>
    public class HttpResult
	{ 
		/// <summary>
        /// Response, recieved from the server
        /// </summary>
		public enum ResponseStatesEnum
		{
		    OK,
            Error
		};

        /// <summary>
        /// Constructor, generates HttpResult. Is called by HttpRequestManager, and it should point to recieved data - response, exception
        /// </summary>
	    public HttpResult(ResponseStatesEnum state, string result, Exception exception, object clientObject)
        {
			// Exception is null for OK results.
			ResponseState = state;
			ResponseString = result;
			ResponseException = exception;
            ClientRequestObject = clientObject;
        }

		public ResponseStatesEnum ResponseState { get; internal set; }
		public string ResponseString { get; internal set; }
		public Exception ResponseException { get; internal set; }
        /// <summary>
        /// The object given to MakeWWWRequest, returned so callers can match responses to requests.
        /// </summary>
        public object ClientRequestObject { get; internal set; }
    }
}
