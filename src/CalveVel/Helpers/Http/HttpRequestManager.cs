/*
 * Runs queued WWW POST requests one at a time, each guarded by a real-time timeout. MakeWWWRequest
 * appends to a FIFO queue, and ProcessRequestQueue starts the head item when idle. The
 * MakeWwwRequest coroutine builds the body and headers, polls progress and, when the request
 * finishes, hands off to ProcessResponse. A second coroutine, DisposeCurrentRequest, disposes a
 * request that outlives the timeout and reports a timeout error. Both paths end in
 * InvokeCallbacks, which answers the caller, stops the timer, clears the busy flag and starts the
 * next item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;

namespace CalveVel.Helpers.Http
{
    public class HttpRequestManager : PermanentSingleton<HttpRequestManager>
    {
        /// <summary>
        /// Pending items in arrival order; the running item is removed from this list and held in
        /// _currentItem.
        /// </summary>
        private List<RequestQueueItem> _requestQueue = new List<RequestQueueItem>();

        private RequestQueueItem _currentItem;
        private WWW _wwwRequest;
        /// <summary>
        /// True from the moment an item starts until its callback has run; while it is set, new
        /// requests only wait in the queue.
        /// </summary>
        private bool _isBusy;
        /// <summary>
        /// Stays true after the timer is stopped early, because StopCoroutine halts the coroutine
        /// before it can reset the flag; only a timeout clears it, and InvokeCallbacks uses that to
        /// tell HTTP errors from timeouts.
        /// </summary>
        private bool _isDisposeRunning;
        private bool _stopDisposeRunning;
        private bool _isDisposed;
        private Coroutine _disposeCoroutine;

        public void MakeWWWRequest(RequestItem requestItem, Action<HttpResult> responseCallback, Action<float> progressCallback,
            object requestObject)
        {
            _requestQueue.Add(new RequestQueueItem(requestItem, responseCallback, progressCallback, requestObject));
            ProcessRequestQueue();
        }


        private void ProcessRequestQueue()
        {
            if (_isBusy)
            {
                return;
            }

            if (_requestQueue.Count > 0)
            {
                _currentItem = _requestQueue[0];
                _requestQueue.RemoveAt(0);
                _isBusy = true;
                StartCoroutine(MakeWwwRequest());
            }
            else
            {
                _currentItem = null;
            }
        }

        IEnumerator MakeWwwRequest()
        {
            WWWForm form = new WWWForm();

            Dictionary<string, string> headers = form.headers;
            Hashtable table = _currentItem.RequestItem.GetRequestHeaders();
            if (table != null)
            {
                foreach (object key in table.Keys)
                {
                    headers.Add(key.ToString(), table[key].ToString());
                }
            }

            // The body is the form's data, then '&', then the item's post data; with 5 form bytes
            // and post data a=1 the array holds 9 bytes, with byte 5 being '&'. With no post data,
            // no separator is added and only the form bytes are sent.
            byte[] newData = new byte[form.data.Length + (_currentItem.RequestItem.GetRequestPostData() == null
                                 ? 0
                                 : _currentItem.RequestItem.GetRequestPostData().Length + 1)];

            for (int i = 0; i < newData.Length; i++)
            {
                if (i < form.data.Length)
                {
                    newData[i] = form.data[i];
                }
                else if (i == form.data.Length)
                {
                    newData[i] = (byte)'&';
                }
                else
                {
                    newData[i] = _currentItem.RequestItem.GetRequestPostData()[i - form.data.Length - 1];
                }
            }

            // Reset before starting, so that an earlier disposal does not end this request's loop.
            _isDisposed = false;
            _wwwRequest = new WWW(_currentItem.RequestItem.GetRequestUrl(), newData, headers);
            // A local copy of the reference lets the loop notice when _wwwRequest is replaced or
            // cleared.
            WWW request = _wwwRequest;
            SetDisposeTimer(true);

            float currentRequestProgress = 0;

            while (!_isDisposed && _wwwRequest != null && _wwwRequest == request && !_wwwRequest.isDone)
            {
                // Progress is reported only when it moves by more than 0.01 from the last reported
                // value.
                if (_currentItem.FileProgressCallback != null
                    && Mathf.Abs(currentRequestProgress - _wwwRequest.progress) > 0.01f)
                {
                    currentRequestProgress = _wwwRequest.progress;
                    _currentItem.FileProgressCallback(currentRequestProgress);
                }

                yield return null;
            }

            // After a timeout, the dispose coroutine has already answered the caller, so this
            // coroutine ends without a second callback.
            if (_isDisposed || _wwwRequest != request)
            {
                yield break;
            }

            SetDisposeTimer(false);
            ProcessResponse();
        }


        private void ProcessResponse()
        {


            // A null or empty error means success and the body text is kept; otherwise the error
            // is stored with a prefix and the response stays empty.
            if (string.IsNullOrEmpty(_wwwRequest.error))
            {
                _currentItem.ServerResponse = _wwwRequest.text;
            }
            else
            {
                _currentItem.ErrorResponse = "WWW error: " + _wwwRequest.error;
            }

            InvokeCallbacks();
        }

        private void InvokeCallbacks()
        {
            if (_currentItem.ResponseCallback != null)
            {
                HttpResult result;
                if (!string.IsNullOrEmpty(_currentItem.ErrorResponse))
                {
                    // _isDisposeRunning is still true when the timer was stopped for a finished
                    // request, which gives HttpException; the timeout path clears it first, which
                    // gives TimeoutException.
                    var ex = _isDisposeRunning
                        ? new XSFHttpResultException(XSFHttpResultException.XSFHttpResultExceptionType.HttpException, _currentItem.ErrorResponse)
                        : new XSFHttpResultException(XSFHttpResultException.XSFHttpResultExceptionType.TimeoutException, _currentItem.ErrorResponse);

                    Debug.LogException(
                        new Exception(string.Format("XSF Error !!! InvokeCallbacks exception = {0}, {1}", ex.Type,
                            _currentItem.ErrorResponse, _currentItem.ServerResponse)));

                    result = new HttpResult(HttpResult.ResponseStatesEnum.Error, _currentItem.ServerResponse, ex,
                        _currentItem.ClientRequestObject);
                }
                else
                {
                    result = new HttpResult(HttpResult.ResponseStatesEnum.OK, _currentItem.ServerResponse, null,
                        _currentItem.ClientRequestObject);
                }

                _currentItem.ResponseCallback(result);
            }

            // The busy flag is cleared only after the callback, so a request made inside the
            // callback is queued and then started by the call below.
            SetDisposeTimer(false);

            _isBusy = false;
            ProcessRequestQueue();
        }

        /// <summary>
        /// Starting sets the stop flag to false and launches a new timeout coroutine; stopping sets
        /// the flag and halts the stored coroutine. The default timeout comes from XSFHttpConsts.
        /// </summary>
        private void SetDisposeTimer(bool start, float timeout = XSFHttpConsts.WWW_TIMEOUT_INTERVAL)
        {
            if (start)
            {
                _stopDisposeRunning = false;
                _disposeCoroutine = StartCoroutine(DisposeCurrentRequest(timeout));
            }
            else
            {
                _stopDisposeRunning = true;
                if (_disposeCoroutine != null)
                {
                    StopCoroutine(_disposeCoroutine);
                    _disposeCoroutine = null;
                }
            }
        }

        /// <summary>
        /// Measures real time, so the timeout keeps counting even while the game's time scale is
        /// paused or slowed.
        /// </summary>
        IEnumerator DisposeCurrentRequest(float timeout)
        {
            _isDisposeRunning = true;
            float startTime = UnityEngine.Time.realtimeSinceStartup;

            while (!_stopDisposeRunning &&
                   UnityEngine.Time.realtimeSinceStartup - startTime < timeout)
            {
                yield return null;
            }

            if (_stopDisposeRunning)
            {
                yield break;
            }

            // Disposing the request and setting _isDisposed makes MakeWwwRequest leave its loop
            // and exit without processing a response.
            if (!_isDisposed && _wwwRequest != null)
            {
                _isDisposed = true;
                _wwwRequest.Dispose();
            }

            _currentItem.ErrorResponse = "Timeout error: request is too long";
            _isDisposeRunning = false;
            InvokeCallbacks();
        }
    }

    /// <summary>
    /// One queued request with its callbacks, the caller's object that is returned in HttpResult,
    /// and the response or error text filled in on completion. Both texts start empty, and a
    /// non-empty ErrorResponse is what marks a failure.
    /// </summary>
    class RequestQueueItem
    {
        internal RequestItem RequestItem;
        internal Action<HttpResult> ResponseCallback;
        internal Action<float> FileProgressCallback;
        internal object ClientRequestObject;

        internal string ServerResponse;
        internal string ErrorResponse;

        public RequestQueueItem(RequestItem requestItem, Action<HttpResult> responseCallback, Action<float> fileProgressCallback, object crObject)
        {
            RequestItem = requestItem;
            ResponseCallback = responseCallback;
            FileProgressCallback = fileProgressCallback;
            ClientRequestObject = crObject;

            ServerResponse = string.Empty;
            ErrorResponse = string.Empty;
        }
    }
}
