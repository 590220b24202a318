/*
 * Sends queued HTTP POST requests with Unity's WWW class one at a time, each guarded by a timeout
 * coroutine. MakeWWWRequest appends to a FIFO list, and ProcessRequestQueue starts the head item
 * only when not busy. MakeWwwRequest builds the body, sends it and polls each frame, then
 * ProcessResponse classifies the reply by its rc field. DisposeCurrentRequest races the request
 * and, on expiry, disposes it and completes the item itself. Both paths end in InvokeCallbacks,
 * which calls back, stops the timer, clears _isBusy and starts the next item.
 */
namespace CalveVel.Helpers.XSF
{
    using UnityEngine;
    using Boomlagoon.JSON;
    using Http;
    using System.Collections;
    using System.Collections.Generic;
    using BubbleBirds5.Logger;
    using Melteria.Logger.Logic.LogProvider;

    public class XSFRequestManager : CalveVel.Helpers.Singleton.PermanentSingleton<XSFRequestManager>
    {
        /// <summary>
        /// FIFO: items are added at the end and taken from index 0.
        /// </summary>
        private List<RequestQueueItem> _requestQueue = new List<RequestQueueItem>();

        /// <summary>
        /// The item in flight, shared by the request, response and timeout code; set to null when
        /// the queue is found empty.
        /// </summary>
        private RequestQueueItem _currentItem;
        /// <summary>
        /// The running WWW; MakeWwwRequest compares it by reference with its local copy to tell
        /// whether it is still the current request.
        /// </summary>
        private WWW _wwwRequest;

        /// <summary>
        /// Set when an item starts and cleared only in InvokeCallbacks, which keeps requests from
        /// overlapping.
        /// </summary>
        private bool _isBusy;

        /// <summary>
        /// Set when the timeout coroutine starts and cleared only when it fires, so it stays true
        /// after a request that finished in time; InvokeCallbacks uses it to pick the exception
        /// type.
        /// </summary>
        private bool _isDisposeRunning;
        /// <summary>
        /// Checked every frame by the timeout loop; SetDisposeTimer(false) sets it in addition to
        /// stopping the coroutine.
        /// </summary>
        private bool _stopDisposeRunning;
        /// <summary>
        /// Set when the timeout disposes the WWW, and cleared when the next request starts.
        /// </summary>
        private bool _isDisposed;
        private Coroutine _disposeCoroutine;

        private CustomLogProvider _logger;

        public XSFRequestManager()
        {
        }

        public override void Init()
        {
            _logger = BubbleBirds5.Logger.LoggerController.Instance.Logger;
            base.Init();
        }


        /// <summary>
        /// Sends WWW request with form url encoded from RequestItem to server
        /// With a progress callback
        /// </summary>
        /// <param name="requestItem">Request item</param>
        /// <param name="responseCallback">Response action callback</param>
        /// <param name="progressCallback">Upload progress callback</param>
        /// <param name="requestObject">Request object</param>
        public void MakeWWWRequest(RequestItem requestItem, System.Action<HttpResult> responseCallback,
                                   System.Action<float> progressCallback, object requestObject)
        {
            _requestQueue.Add(new RequestQueueItem(requestItem, responseCallback, progressCallback, requestObject));
            // If a request is already running, the new item just waits; it is started from
            // InvokeCallbacks when the current one completes.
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
                // _isBusy is set before the coroutine starts, so a MakeWWWRequest made in the
                // meantime queues instead of starting a second request.
                StartCoroutine(MakeWwwRequest());
            }
            else
            {
                _currentItem = null;
            }
        }

        private IEnumerator MakeWwwRequest()
        {
            WWWForm form = new WWWForm();
            Dictionary<string, string> headers = form.headers;
            Hashtable table = _currentItem.RequestItem.GetRequestHeaders();

            if (table != null)
            {
                foreach (var key in table.Keys)
                {
                    // Item headers are added on top of the form's headers; Dictionary.Add throws
                    // if a key is already present.
                    headers.Add(key.ToString(), table[key].ToString());
                }
            }

            // The body is the form bytes, one separator byte when the form has any, then the
            // item's post data. Example: a 5-byte form and 10 bytes of post data give 16 bytes:
            // 0-4 from the form, 5 the separator, 6-15 the post data. With an empty form the post
            // data is copied as is; null post data leaves only the form bytes.
            byte[] newData = new byte[form.data.Length + (_currentItem.RequestItem.GetRequestPostData() == null ? 0 : _currentItem.RequestItem.GetRequestPostData().Length + ((form.data.Length > 0) ? 1 : 0))];
            for (int i = 0; i < newData.Length; i++)
            {
                if (i < form.data.Length)
                    newData[i] = form.data[i];
                else if (i == form.data.Length && form.data.Length > 0)
                    newData[i] = 0x26;
                else
                    newData[i] = _currentItem.RequestItem.GetRequestPostData()[i - form.data.Length - ((form.data.Length > 0) ? 1 : 0)];
            }

            _logger.LogFormat(this, "xsfRManager MakeWWWRequest ( {0}, {1} )", _currentItem.RequestItem.GetRequestUrl(), newData.Length <= 0 ? "null" : WWW.UnEscapeURL(System.Text.Encoding.ASCII.GetString(newData)));

            // Reset before the new WWW is created so a disposal flag from an earlier timeout does
            // not end this request's loop.
            _isDisposed = false;
            
            _wwwRequest = new WWW(_currentItem.RequestItem.GetRequestUrl(), newData, headers);
            WWW request = _wwwRequest;
            
            // The timer starts right after the WWW is created, so the timeout counts from sending.
            SetDisposeTimer(true);

            float currentRequestProgress = 0.0f;
            // The loop ends when the request finishes, when the timeout has disposed it, or when
            // _wwwRequest no longer refers to this request.
            while (!_isDisposed && _wwwRequest != null && _wwwRequest == request && !_wwwRequest.isDone)
            {   
                // Progress is reported only after moving more than 0.01 from the last reported
                // value: from 0.10, a reading of 0.105 is skipped and 0.12 is reported.
                if (_currentItem.FileProgressCallback != null && Mathf.Abs(currentRequestProgress - _wwwRequest.progress) > 0.01f) // 1%
                {
                    currentRequestProgress = _wwwRequest.progress;
                    _currentItem.FileProgressCallback(currentRequestProgress);
                }

                yield return null;
            }

            // A request the timeout coroutine has already completed is not processed again.
            if (_isDisposed || _wwwRequest != request)
            {
                yield break;
            }

            _logger.LogFormat(this, "<color=orange>Response: {0}</color>", 
                _isDisposed || _wwwRequest == null ? "_wwwRequest = NULL" : _wwwRequest.text);   

            // Stops the timeout coroutine so it does not also complete a request that finished in
            // time.
            SetDisposeTimer(false);

            ProcessResponse();
        }

        private void ProcessResponse()
        {
            // Success needs no WWW error and a JSON body whose rc is 0. A missing rc or any other
            // value becomes an RC error, and an exception while parsing or reading rc becomes an
            // Unable to get RC error.
            if (!_isDisposed && _wwwRequest != null && string.IsNullOrEmpty(_wwwRequest.error))
            {
                try
                {
                    var json = JSONObject.Parse(_wwwRequest.text);
                    if (json["rc"] != null && (int)json["rc"].Number == 0)
                    {
                        _currentItem.ServerResponse = _wwwRequest.text;
                    }
                    else
                    {
                        _currentItem.ErrorResponse = "RC error: " + _wwwRequest.text;
                    }
                }
                catch (System.Exception)
                {
                    if (_currentItem != null)
                        _currentItem.ErrorResponse = "Unable to get RC: " + 
                            (_isDisposed || _wwwRequest == null ? "NO NETWORK!" : _wwwRequest.text);
                }
            }
            else if (_currentItem != null)
            {
                _currentItem.ErrorResponse = "WWW error: " + 
                    (_isDisposed || _wwwRequest == null ? "NO NETWORK!" : _wwwRequest.error);
            }

            // Invoke callback with the received result
            InvokeCallbacks();
        }

        private void InvokeCallbacks()
        {
            if (_currentItem != null && _currentItem.ResponseCallback != null)
            {
                HttpResult result;
                if (!string.IsNullOrEmpty(_currentItem.ErrorResponse))
                {
                    // The type follows _isDisposeRunning: the timeout path clears it before
                    // calling here, giving TimeoutException, while a request that finished in time
                    // leaves it true, giving HttpException.
                    XSFHttpResultException exception = !_isDisposeRunning ?
                                                            new XSFHttpResultException(
                                                                XSFHttpResultException.XSFHttpResultExceptionType.TimeoutException,
                                                                _currentItem.ErrorResponse) :
                                                            new XSFHttpResultException(
                                                                XSFHttpResultException.XSFHttpResultExceptionType.HttpException,
                                                                _currentItem.ErrorResponse);

                    result = new HttpResult(HttpResult.ResponseStatesEnum.Error,
                                                     _currentItem.ServerResponse, exception, _currentItem.ClientRequestObject);
                }
                else
                {
                    result = new HttpResult(HttpResult.ResponseStatesEnum.OK,
                                                     _currentItem.ServerResponse, null, _currentItem.ClientRequestObject);
                }

                _currentItem.ResponseCallback(result);
            }

            // Runs on both completion paths; the next item's SetDisposeTimer(true) clears the stop
            // flag again.
            SetDisposeTimer(false);

            _isBusy = false;
            // Completing one item starts the next, so the queue drains one request after another.
            ProcessRequestQueue();
        }

        private void SetDisposeTimer(bool start, float timeout = -1.0f)
        {
            if (start)
            {
                _stopDisposeRunning = false;
                // A negative timeout means XSFHttpConsts.TIMEOUT; the only start call passes none,
                // so the default is used.
                _disposeCoroutine = StartCoroutine(DisposeCurrentRequest(timeout >= 0.0f ? timeout : XSFHttpConsts.TIMEOUT)); // Default timeout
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

        private IEnumerator DisposeCurrentRequest(float timeout)
        {
            _isDisposeRunning = true;

            float startTime = UnityEngine.Time.realtimeSinceStartup;
            // Real time since startup is used, so Time.timeScale does not stretch the timeout; the
            // stop flag is checked once per frame.
            while (!_stopDisposeRunning && (UnityEngine.Time.realtimeSinceStartup - startTime) < timeout)
            {
                yield return null;
            }

            if (_stopDisposeRunning)
            {
                yield break;
            }

            if (!_isDisposed && _wwwRequest != null)
            {
                _isDisposed = true;
                // Disposing makes MakeWwwRequest's loop see _isDisposed and end without
                // processing the request.
                _wwwRequest.Dispose();
            }

            // The item is failed and completed here, because MakeWwwRequest leaves its loop
            // without calling ProcessResponse once the request is disposed.
            _currentItem.ErrorResponse = "Timeout error: request is too long";

            _isDisposeRunning = false;

            InvokeCallbacks();
        }
    }
}
