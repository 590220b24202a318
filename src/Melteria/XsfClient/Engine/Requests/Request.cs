using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Melteria.XsfClient.Infrastructure.Async;
using Melteria.XsfClient.Models.Response;
using Melteria.XsfClient.Models.Response.Error;

namespace Melteria.XsfClient.Engine.Requests
{
    public class Request : IRequest
    {
        public event EventHandler<ResponseSuccessEventArgs> Success;
        public event EventHandler<ResponseErrorEventArgs> Error;

        private readonly ICoroutineHandler _coroutineManager;

        /// <summary>
        /// Assigned by Send and read by Process after the coroutine resumes, so Process relies on
        /// Send having run first.
        /// </summary>
        private WWW _www;
        private readonly Dictionary<string, string> _headers;


        private readonly bool _sendRawPostData;

        public Request(string url, IDictionary<string, string> postParams,
            Dictionary<string, string> headers, bool sendRawPostData, ICoroutineHandler coroutineManager)
        {
            
            _coroutineManager = coroutineManager;
            Url = url;
            PostParams = postParams;
            _headers = headers;
            _sendRawPostData = sendRawPostData;
            Status = RequestStatus.None;
        }

        public RequestStatus Status { get; private set; }
        public IDictionary<string, string> PostParams { get; private set; }
        public string Url { get; private set; }
        
        public void Send()
        {
            Status = RequestStatus.Uploading;

            // Any header forces a POST even with no parameters, because GET is used only when both
            // collections are empty.
            if (PostParams.Count == 0 && _headers.Count == 0)
            {
                _www = CreateGetRequest();
            }
            else
            {
                _www = !_sendRawPostData ? CreatePostRequest() : CreateRawPostRequest();
            }

            // ProcessRequest does nothing until the delegate from the handler starts it as a
            // coroutine.
            CoroutineDelegate coroutineStarter = _coroutineManager.GetCoroutineStarter();

            coroutineStarter(ProcessRequest(_www));
        }

        private WWW CreateGetRequest()
        {
            return new WWW(Url);
        }
        
        private WWW CreatePostRequest()
        {
            var form = new WWWForm();
            foreach (KeyValuePair<string, string> postParam in PostParams)
            {
                form.AddField(postParam.Key, postParam.Value);
            }

            // form.headers already holds the form's own Content-Type. A caller header with the
            // same key is skipped, so the form's value is kept.
            Dictionary<string, string> headers = form.headers;

            foreach (KeyValuePair<string, string> header in _headers)
            {
                if (!headers.ContainsKey(header.Key))
                {
                    headers.Add(header.Key, header.Value);
                }
            }
                
            return new WWW(Url, form.data, headers);
        }

        /// <summary>
        /// Writes Content-Type into the caller's header dictionary. The body is built as
        /// "a=1&amp;b=2" with keys as given and values URL-encoded.
        /// </summary>
        private WWW CreateRawPostRequest()
        {
            _headers["Content-Type"] = "application/x-www-form-urlencoded";

            // A null value formats as empty, giving "name=".
            Func<string, string, string> createPostParamsChunk = (postParamName, postParamData) =>
            {
                return string.Format("{0}={1}", postParamName, postParamData != null ? WWW.EscapeURL(postParamData) : null);
            };

            // Aggregate puts "&" before every chunk, giving "&a=1&b=2", and Remove(0, 1) drops the
            // first "&". With no parameters, the body is empty.
            string postParams = PostParams != null && PostParams.Count >= 1
                ? PostParams.Aggregate(string.Empty, (content, postParam) =>
                {
                    string postParamsChunk = createPostParamsChunk(postParam.Key, postParam.Value);
                    return string.Format("{0}&{1}", content, postParamsChunk);
                }).Remove(0, 1)
                : string.Empty;

            // Escaped values are plain ASCII. Keys are sent as given, and Encoding.ASCII turns any
            // non-ASCII character in them into "?".
            byte[] bytesPostParams = Encoding.ASCII.GetBytes(postParams);
            
            return new WWW(Url, bytesPostParams, _headers);
        }

        private IEnumerator ProcessRequest(WWW www)
        {
            // Yielding the WWW suspends the coroutine until the download completes or fails.
            yield return www;
            
            
            // finally sets Finished and disposes the WWW even when a handler throws, so
            // RequestStorage can still remove the request. The exception still leaves the
            // coroutine.
            try
            {
                Process();
            }
            finally
            {
                Status = RequestStatus.Finished;

                www.Dispose();
            }
        }

        private void Process()
        {
            if (string.IsNullOrEmpty(_www.error))
            {
                EventHandler<ResponseSuccessEventArgs> eventHandler = Success;
                if (eventHandler != null)
                {
                    // Response headers default to an empty dictionary, so subscribers never
                    // receive null.
                    Dictionary<string, string> responseHeaders = _www.responseHeaders ?? new Dictionary<string, string>();
                    eventHandler(this, new ResponseSuccessEventArgs(_www.text, responseHeaders));
                }
            }
            else
            {
                EventHandler<ResponseErrorEventArgs> eventHandler = Error;
                if (eventHandler != null)
                {
                    // The code passed is -1 for every failure; only the message text differs.
                    eventHandler(this, new ResponseErrorEventArgs(-1, _www.error));
                }
            }
        }
    }
}
