/*
 * Base for requests that POST to the backend through Unity's WWW and report the outcome. A
 * subclass supplies the endpoint path, builds and starts the WWW and runs WaitResponse as a
 * coroutine; once the transfer finishes, ResponseReady works out an HTTP status code and calls
 * OnDataReady for 2xx codes or RegisterError otherwise. The code is read from several response
 * header keys, then from the raw header text obtained by reflection, and if none is found while
 * WWW reports no error the request counts as succeeded with 299.
 */
using System;
using System.Globalization;
using System.Reflection;
using Assets.SyleLin.Engine.DebugTools;
using Assets.SyleLin.Engine.Interfaces;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Assets.SyleLin.Engine.Requests
{
    public abstract class UMDRequest
    {
        /// <summary>
        /// Supplies ServerUrl and, for subclasses, the serializer and the object that runs
        /// coroutines.
        /// </summary>
        protected readonly IUMDSendEventPacketRequestOptions Options;

        internal abstract string RequestEndPoint { get; }

        protected UMDRequest(IUMDSendEventPacketRequestOptions options)
        {
            Options = options;
        }

        protected string RequestUrl
        {
            // Plain concatenation, so ServerUrl and RequestEndPoint must agree on the slash
            // between them.
            get { return Options.ServerUrl + RequestEndPoint; }
        }

        protected IEnumerator WaitResponse(WWW webRequest)
        {
            // Yielding the WWW suspends the coroutine until the transfer ends; only then are
            // headers and text read.
            yield return webRequest;
            ResponseReady(webRequest);
        }

        /// <summary>
        /// Finds the first "HTTP/1.1 " and parses the three characters after it, e.g. "HTTP/1.1 404
        /// Not Found" sets code to 404 and returns 9, the position of the code. Returns -1 and
        /// leaves code untouched when there is no status line; if the three characters are not a
        /// number, code becomes 0. The bulk parser uses the returned position to move past each
        /// status line.
        /// </summary>
        protected int TryGetResponseHttpCode(string content, ref int code)
        {
            const string statusHeader = "HTTP/1.1 ";
            var index = -1; 
            if (content.IndexOf(statusHeader, StringComparison.InvariantCultureIgnoreCase) >= 0)
            {            
                index = content.IndexOf(statusHeader, StringComparison.InvariantCultureIgnoreCase) + statusHeader.Length;
                var codestr = content.Substring(index, 3);
                int.TryParse(codestr, out code);
            }
            return index;
        }

        /// <summary>
        /// Falls back to reading the whole value as a number, for header values like "200"; a value
        /// such as "200 OK" yields 0. Returns 0 instead of -1 in that case.
        /// </summary>
        protected int TryGetResponseHttpCodeExtended(string content, ref int code)
        {
            var status = TryGetResponseHttpCode(content, ref code);
            if (status == -1)
            {
                int.TryParse(content, out code);
                status = 0;
            }
            return status;
        }

        /// <summary>
        /// Returns the first line of the content. When either the carriage return or the line feed
        /// is absent, Min gives -1 and the whole content is returned; a break at position 0 also
        /// returns everything.
        /// </summary>
        protected string GetResponseHttpError(string content)
        {
            var n = Math.Min(content.IndexOf("\r", StringComparison.InvariantCulture), content.IndexOf("\n", StringComparison.InvariantCulture));
            return n <= 0 ? content : content.Substring(0, n);
        }

        /// <summary>
        /// Reads the header text of WWW through reflection, whether the property is public or not;
        /// any failure gives an empty string.
        /// </summary>
        private static string GetInternalHeadersString(WWW webRequest)
        {
            var result = string.Empty;
            try
            {
                var type = typeof(WWW);
                var info = type.GetProperty("responseHeadersString",
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (info != null)
                {
                    result = info.GetValue(webRequest, null) as string;
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Skips leading non-digits and parses the first run of digits, e.g. ": 201 Created" gives
        /// 201; with no digits it returns false and 0.
        /// </summary>
        private bool TryGetFirstIntOfString(string str, out int result)
        {
            var tmp = string.Empty;
            while (str.Length > 0 && !char.IsDigit(str[0]))
            {
                str = str.Substring(1);
            }
            while (str.Length > 0 && char.IsDigit(str[0]))
            {
                tmp += str[0];
                str = str.Substring(1);
            }
            return int.TryParse(tmp, out result);
        }

        protected int GetResponseHttpCode(WWW webRequest)
        {
            var responseHeaderKeys = new List<string>()
            {
                "STATUS",
                "Status",
                "RESPONSE-CODE",
                "Response-Code",
                "NULL",
                null//Must be last in array
            };
            var result = 0;
            try
            {
                if (webRequest.responseHeaders != null)
                {
                    // Every key is tried in order without stopping, so a later matching key
                    // overwrites a code found under an earlier one.
                    foreach (var responseHeaderKey in responseHeaderKeys)
                    {
                        if (webRequest.responseHeaders.ContainsKey(responseHeaderKey) &&
                            !string.IsNullOrEmpty(webRequest.responseHeaders[responseHeaderKey]))
                        {
                            var responseHeaders = webRequest.responseHeaders[responseHeaderKey];                            
                            TryGetResponseHttpCodeExtended(responseHeaders, ref result);
                        }
                    }
                }                
                // Fallback: search the upper-cased raw header text for a status line, then for the
                // RESPONSE-CODE key followed by a number.
                if (result == 0)
                {
                    //try to get http code from internal headers
                    var headersString = GetInternalHeadersString(webRequest).ToUpper(CultureInfo.InvariantCulture);
                    TryGetResponseHttpCode(headersString, ref result);
                    if (result == 0 && headersString.Contains(responseHeaderKeys[2]))
                    {
                        TryGetFirstIntOfString(headersString.Substring(headersString.IndexOf(responseHeaderKeys[2], StringComparison.InvariantCultureIgnoreCase) + responseHeaderKeys[2].Length), out result);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs even after an exception in the lookup and logs the headers that were seen,
                // to trace responses that carry no status.
                if (result == 0)
                {
                    UMDLogger.Log("HTTP respose code not found!");
                    UMDLogger.Log(string.Format("webRequest.url: {0}", RequestUrl));
                    UMDLogger.Log(string.Format("GetResponseHttpCode: {0}", GetInternalHeadersString(webRequest)));
                    if (webRequest.responseHeaders != null &&
                        webRequest.responseHeaders.ContainsKey(responseHeaderKeys[0]) &&
                        !string.IsNullOrEmpty(webRequest.responseHeaders[responseHeaderKeys[0]]))
                    {
                        UMDLogger.Log(webRequest.responseHeaders[responseHeaderKeys[0]]);
                    }
                    else
                    {
                        UMDLogger.Log("GetResponseHttpCode responseHeaders error");
                        if (webRequest.responseHeaders != null)
                        {
                            foreach (var variable in webRequest.responseHeaders)
                            {
                                UMDLogger.Log(string.Format("{0} - {1}", variable.Key, variable.Value));
                            }
                        }
                    }
                    // With no WWW error, 299 falls inside the range accepted by
                    // IsResponseHttpCodeOk, so the request is reported as delivered.
                    if (string.IsNullOrEmpty(webRequest.error))
                    {
                        //consider it to be a success
                        result = 299;
                    }
                }
            }
            return result;
        }

        protected bool IsResponseHttpCodeOk(int responseHttpCode)
        {
            // Inclusive 200 to 299; the -1 of UMDResponseData and the 0 of a failed lookup both
            // count as failures.
            return responseHttpCode >= 200
                   && responseHttpCode < 300;
        }

        protected void ResponseReady(WWW webRequest)
        {
            try
            {
                // Response text is passed only when WWW reports no error; with an error it is
                // replaced by an empty string.
                if (string.IsNullOrEmpty(webRequest.error))
                {
                    ResponseReady(webRequest.isDone, GetResponseHttpCode(webRequest), webRequest.text, webRequest.error);
                }
                else
                {
                    ResponseReady(webRequest.isDone, GetResponseHttpCode(webRequest), string.Empty, webRequest.error);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the handlers below are caught and logged here instead of
                // propagating out of the coroutine.
                LogError(string.Format("UMDRequest.ResponseReady Exception: {0}", ex));
            }
        }

        /// <summary>
        /// Also called directly by the bulk request for each sub-request, with the code and text
        /// taken from its part of the combined response.
        /// </summary>
        internal void ResponseReady(bool isDone, int resultCode, string text, string error)
        {
            // When isDone is false neither OnDataReady nor RegisterError runs, so no outcome is
            // reported.
            if (isDone)
            {
                if (IsResponseHttpCodeOk(resultCode))
                {
                    if (string.IsNullOrEmpty(text))
                    {
                        Log(string.Format("Packet send succeded, HTTP response code: {0}, answer is empty", resultCode));
                    }
                    else
                    {
                        Log(string.Format("Packet send succeded, HTTP response code: {0}, answer: {1}", resultCode, text));
                    }
                    OnDataReady(text);
                }
                else
                {
                    if (error != null)
                    {
                        LogError(string.Format("Packet send failed, HTTP response code: {0}; Error: {1}", resultCode,
                            error));
                    }
                    else
                    {
                        LogError(string.Format("Packet send failed, HTTP response code: {0}", resultCode));
                    }
                    RegisterError();
                }
            }
        }

        /// <summary>
        /// Subclass reaction to a failed response; the bulk request forwards it to each contained
        /// request.
        /// </summary>
        internal abstract void RegisterError();
        protected abstract void OnDataReady(string result);

        protected void Log(string message)
        {
            // Messages carry the runtime class name and the full URL; LogError below writes at
            // warning level.
            UMDLogger.Log(string.Format("{0}: {1};\n url: {2}", GetType().Name, message, RequestUrl));
        }

        protected void LogError(string errorMessage)
        {
            UMDLogger.LogWarning(string.Format("{0}: {1};\n url: {2}", GetType().Name, errorMessage, RequestUrl));
        }
    }

    internal class UMDResponseData
    {
        /// <summary>
        /// Used for sub-requests with no matching part in a bulk response; its HttpCode of -1 makes
        /// them fail.
        /// </summary>
        public static readonly UMDResponseData Zero = new UMDResponseData
        {
            Error = "Response in bulk request not found",
        };

        public string Error;
        public int HttpCode = -1;
        public string Text = string.Empty;
    }
}
