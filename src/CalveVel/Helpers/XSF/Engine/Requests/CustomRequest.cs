/*
 * Sends one HTTP request through UnityWebRequest and reports the outcome through the Success or
 * Error event. Send picks a GET, a form POST or a raw urlencoded POST from the parameters and
 * headers, starts the transfer, then hands ProcessRequest to the injected coroutine starter. That
 * coroutine polls every frame and treats a download that makes no byte progress for longer than
 * NetActivityTimeout as expired. Process then raises Success or Error, if subscribed. Status moves
 * from None to Uploading to Finished, and the web request is disposed once processing ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Melteria.XsfClient.Engine.Requests;
using Melteria.XsfClient.Infrastructure.Async;
using System.Linq;
using Melteria.XsfClient.Models.Response;
using Melteria.XsfClient.Models.Response.Error;
using UnityEngine.Networking;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace CalveVel.Helpers.XSF.Engine.Requests
{
    public class CustomRequest : IRequest
    {
        /// <summary>
        /// Seconds without any new downloaded bytes after which ProcessRequest stops waiting and
        /// reports status 408.
        /// </summary>
        private const int NetActivityTimeout = 5;
        /// <summary>
        /// Overall limit in seconds given to UnityWebRequest.timeout; when it fires Unity sets the
        /// request error, so it surfaces through the normal error branch rather than the stall
        /// check.
        /// </summary>
        private const int RequestTimeout = 10;

        public event EventHandler<ResponseSuccessEventArgs> Success;
        public event EventHandler<ResponseErrorEventArgs> Error;

        private readonly ICoroutineHandler _coroutineManager;
        private UnityWebRequest _unityWebRequest;
        private readonly Dictionary<string, string> _headers;
        private readonly bool _sendRawPostData;
        /// <summary>
        /// Body text kept only for log and error messages; it stays null for GET requests.
        /// </summary>
        private string _postParams;
        private bool _enableLog;
        /// <summary>
        /// Used only to pair request and response log lines; it stays 0 when logging is off.
        /// </summary>
        private int _reqId;

        /// <summary>
        /// headers is stored by reference, so the raw POST path's Content-Type write is visible in
        /// the caller's dictionary.
        /// </summary>
        public CustomRequest(string url, IDictionary<string, string> postParams, Dictionary<string, string> headers, bool sendRawPostData, ICoroutineHandler coroutineManager)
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

        /// <summary>
        /// Status becomes Uploading before the request is built and turns Finished only in
        /// ProcessRequest's finally block.
        /// </summary>
        public void Send()
        {
            Status = RequestStatus.Uploading;

            // GET is used only when both collections are empty; headers with no params still
            // produce a POST with an empty body. A null PostParams throws here.
            if (PostParams.Count == 0 && _headers.Count == 0)
            {
                _unityWebRequest = CreateGetRequest();
            }
            else if (_sendRawPostData == false)
            {
                _unityWebRequest = CreatePostRequest();
            }
            else
            {
                _unityWebRequest = CreateRawPostRequest();
            }
            _unityWebRequest.timeout = RequestTimeout;
            _unityWebRequest.SendWebRequest();
            // The transfer is already running when the coroutine starts; ProcessRequest only
            // watches it.
            _coroutineManager.GetCoroutineStarter().Invoke(ProcessRequest());
        }

        private UnityWebRequest CreateGetRequest()
        {
            if (BuildDataSettings.Get.LogNetworkActivity || _enableLog)
            {
                _reqId = Random.Range(0, 10000) + 1;
                Debug.LogFormat("<color=yellow>(req id: {0})</color> Request: {1}", _reqId, Url);
            }
            var unityWebRequest = UnityWebRequest.Get(Url);
            return unityWebRequest;
        }

        private UnityWebRequest CreatePostRequest()
        {
            var formData = new WWWForm();
            // Pairs whose key or value is null are skipped rather than sent.
            foreach (var postParam in PostParams)
                if (postParam.Key != null && postParam.Value != null)
                    formData.AddField(postParam.Key, postParam.Value);
            var unityWebRequest = UnityWebRequest.Post(Url, formData);
            foreach (var keyValue in _headers)
                if (keyValue.Key != null && keyValue.Value != null)
                    unityWebRequest.SetRequestHeader(keyValue.Key, keyValue.Value);

            // The encoded form body is unescaped back to readable text so logs and error messages
            // show plain values.
            _postParams = Uri.UnescapeDataString(System.Text.Encoding.UTF8.GetString(formData.data));
            if (BuildDataSettings.Get.LogNetworkActivity || _enableLog)
            {
                _reqId = Random.Range(0, 1000);
                Debug.LogFormat("<color=yellow>(req id: {0})</color> Request url: {1}, headers: {2}, postData: {3}"
                                , _reqId, Url, string.Join(";", _headers.Select(x => x.Key + " = " + x.Value).ToArray()), _postParams);
            }
            return unityWebRequest;
        }

        private UnityWebRequest CreateRawPostRequest()
        {
            // Overwrites any Content-Type the caller supplied, since the body below is built by
            // hand in urlencoded form.
            _headers["Content-Type"] = "application/x-www-form-urlencoded";
            // A null value yields "name=" with an empty value, because string.Format renders null
            // as empty.
            Func<string, string, string> createPostParamsChunk = (postParamName, postParamData) => string.Format("{0}={1}", postParamName, postParamData != null ? UnityWebRequest.EscapeURL(postParamData) : null);
            // Each pair is prefixed with "&" and the first character is then removed. For example,
            // {a:1, b:2} gives "&a=1&b=2", which becomes "a=1&b=2". Keys are joined as given and
            // values are URL-encoded. Empty params give an empty body.
            var postDataStr = (PostParams != null) && (PostParams.Count >= 1) ? PostParams.Aggregate(string.Empty, (content, postParam) => string.Format("{0}&{1}", content, createPostParamsChunk(postParam.Key, postParam.Value))).Remove(0, 1) : string.Empty;
            _postParams = postDataStr;
            if (BuildDataSettings.Get.LogNetworkActivity || _enableLog)
            {
                _reqId = Random.Range(0, 1000);
                Debug.LogFormat("<color=yellow>(req id: {0})</color> Request url: {1}, headers: {2}, postData: {3}"
                                , _reqId, Url, string.Join(";", _headers.Select(x => x.Key + " = " + x.Value).ToArray()), postDataStr);
            }
            var unityWebRequest = UnityWebRequest.Post(Url, postDataStr);
            foreach (var keyValue in _headers)
                unityWebRequest.SetRequestHeader(keyValue.Key, keyValue.Value);
            return unityWebRequest;
        }

        /// <summary>
        /// Polls once per frame until Unity marks the request done or the stall check trips.
        /// </summary>
        private IEnumerator ProcessRequest()
        {
            var requestExpired = false;

            // Whole seconds since the epoch; only differences are compared, so the local
            // DateTime.Now offset cancels out.
            var lastTimeRecievedBytes = TotalSeconds(DateTime.Now);
            var bytesReceived = 0UL;
            while (_unityWebRequest.isDone == false && requestExpired == false)
            {
                // Any change in downloadedBytes resets the stall clock, while a phase with no
                // downloaded bytes counts as no progress. With the last receipt at 100 and now
                // 106, 6 > 5 expires the request; at 105 it does not.
                if (bytesReceived == _unityWebRequest.downloadedBytes)
                    requestExpired = TotalSeconds(DateTime.Now) - lastTimeRecievedBytes > NetActivityTimeout;
                else
                {
                    bytesReceived = _unityWebRequest.downloadedBytes;
                    lastTimeRecievedBytes = TotalSeconds(DateTime.Now);
                }

                yield return null;
            }
            // The finally block marks Finished and disposes the request even if Process or an
            // event handler throws.
            try
            {
                Process(requestExpired);
            }
            finally
            {
                Status = RequestStatus.Finished;
                _unityWebRequest.Dispose();
            }
        }

        private void Process(bool expired)
        {
            // Success needs both no stall and an empty Unity error string.
            if (expired == false && string.IsNullOrEmpty(_unityWebRequest.error))
            {
                if (BuildDataSettings.Get.LogNetworkActivity || _enableLog)
                    Debug.LogFormat("<color=orange>(req id: {0})</color> Response: {1}, (url = {2})", _reqId, _unityWebRequest.downloadHandler != null ? _unityWebRequest.downloadHandler.text : _unityWebRequest.responseCode.ToString(), _unityWebRequest.url);
                if (Success != null)
                {
                    // Missing response headers become an empty dictionary, so handlers receive a
                    // non-null collection.
                    var headers = _unityWebRequest.GetResponseHeaders() ?? new Dictionary<string, string>();
                    Success(this, new ResponseSuccessEventArgs(_unityWebRequest.downloadHandler.text, headers));
                }
            }
            else
            {
                // The req id prefix appears only when logging is on; a stall reports 408 and the
                // NetActivityTimeout message instead of Unity's code and error.
                var errMsg = string.Format("{0}Status {1}; error: {2}, (url = {3}, params = {4})",
                        !BuildDataSettings.Get.LogNetworkActivity && !_enableLog ? string.Empty : string.Format("(req id: {0})", _reqId),
                        !expired ? _unityWebRequest.responseCode : 408,
                        !expired ? _unityWebRequest.error : string.Format("No bytes revceived during user-specified timeout ({0} sec)", NetActivityTimeout),
                        _unityWebRequest.url, _postParams);

                // A stalled request is still in flight, so it is aborted before ProcessRequest
                // disposes it.
                if (expired)
                    _unityWebRequest.Abort();

                // A reply with a real status code is always logged as an exception; stalls and
                // code 0 are logged only when network logging is on.
                if (expired == false && _unityWebRequest.responseCode != 0)
                    Debug.LogException(new Exception(errMsg));
                else if (BuildDataSettings.Get.LogNetworkActivity || _enableLog)
                    Debug.LogError(errMsg);

                // Error always carries -1 as its code; the HTTP status appears only in the message
                // text.
                if (Error != null)
                    Error(this, new ResponseErrorEventArgs(-1, errMsg));
            }
        }

        /// <summary>
        /// The cast truncates toward zero, so sub-second gaps are lost in the stall check.
        /// </summary>
        private long TotalSeconds(DateTime dateTime)
        {
            DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            TimeSpan diff = dateTime - start;
            return (long)diff.TotalSeconds;
        }
    }
}
