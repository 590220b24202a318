/*
 * Queues Facebook SDK work (login, app requests, Graph API calls, canvas payments, link shares and
 * app token fetches) and runs it one item at a time. Each public request builds an FBQueueItem and
 * hands it to CheckFB. CheckFB puts an Init item in front when no token is known or the SDK is not
 * initialized. ProcessProfileQueue then takes the head item, marks the manager busy and dispatches
 * it to the matching *Inner method. SDK and network results lead into one of the InvokeCallback
 * variants, which answer the item, clear the busy flag and start the next one. The token and user
 * id live in fields and in ObscuredPrefs, are pushed to the XSF server dependency, and are
 * refreshed by the server once per session; a coroutine tied to OnApplicationPause ends a login
 * that stays unanswered.
 */
using System;
using Boomlagoon.JSON;
using CodeStage.AntiCheat.ObscuredTypes;
using Facebook.Unity;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using BubbleBirds5;
using BubbleBirds5.Controller;
using BubbleBirds5.Events;
using BubbleBirds5.GlobalEvents;
using I2.Loc;
using CalveVel.Helpers.XSF;
using CalveVel.Helpers.Network;
using AnalyticsController = Controller.AnalyticsController;
using Melteria.Logger.Logic.LogProvider;
using BubbleBirds5.Logger;
using BubbleBirds5.Settings;
using CalveVel.Helpers.Singleton;

namespace CalveVel.Helpers.Http
{
    /// <summary>
    /// Uses StartCoroutine, Invoke and the Awake and OnApplicationPause messages, so the queue, the
    /// timeout and the login watcher run on the component that holds this singleton.
    /// </summary>
    public class FBManager : PermanentSingleton<FBManager> {
        /// <summary>
        /// Init, GetAccessToken, CheckFB, SaveAccessToken and LoginCallback read, write or delete
        /// these two keys, so renaming either one loses any saved login.
        /// </summary>
        private static readonly string ACCESS_TOKEN_KEY = "fbToken";
        private static readonly string USER_ID_KEY = "fbUID";
        /// <summary>
        /// Returns the in-memory copy, which is empty or null until Init, GetAccessToken or
        /// SaveAccessToken fills it, and empty again after a cancelled login.
        /// </summary>
        public string FBToken => _accessToken;
        public string UserId => _userId;
        private string _accessToken;
        /// <summary>
        /// Set only by UpdateTokenCallback after the server returns a non-empty token; once true,
        /// ExtendAccessToken starts no further refresh for this instance.
        /// </summary>
        private bool _tokenWasUpdatedUntillSession;
        private string _userId;
        /// <summary>
        /// First in, first out: ProcessProfileQueue removes index 0. A request wrapped by CheckFB
        /// is appended only after its Init item ends, so it runs after anything queued meanwhile.
        /// </summary>
        private readonly List<FBQueueItem> _fbQueue = new List<FBQueueItem>();
        /// <summary>
        /// Kept after the request ends; DisposeCurrentRequest reads its url for the timeout text.
        /// </summary>
        private WWW _wwwRequest;
        /// <summary>
        /// Travels with _errorResponse into the XSFHttpResultException; InvokeCallback keeps
        /// NoNetwork and UserCancel out of Debug.LogException.
        /// </summary>
        private XSFHttpResultException.XSFHttpResultExceptionType _exceptionType;

        /// <summary>
        /// Body handed to the callback on success; MakeWWWRequest fills it with the extracted app
        /// token.
        /// </summary>
        private string _serverResponse;
        /// <summary>
        /// A non-empty value is what makes InvokeCallback report an Error result instead of OK.
        /// </summary>
        private string _errorResponse;
        /// <summary>
        /// Every *Inner method and SDK callback reads its parameters and callbacks from here; it is
        /// null when the queue has run dry.
        /// </summary>
        private FBQueueItem _currentItem;
        /// <summary>
        /// True from dequeue until an InvokeCallback variant runs; while it is set,
        /// ProcessProfileQueue returns at once, so at most one item is in flight.
        /// </summary>
        private bool _isBusy;
        /// <summary>
        /// Deadline in timeSinceLevelLoad seconds, set ten seconds ahead by CallFBLogin and by each
        /// resume.
        /// </summary>
        private float _dismissTime;
        private Coroutine _dismissCoroutine;
        /// <summary>
        /// Starts false and becomes true only when OnApplicationPause reports a resume;
        /// ResetFBQueue clears it. DismissLoadingScreen acts only while it is true.
        /// </summary>
        private bool _appIsInForeground = false;
        /// <summary>
        /// Set when DismissLoadingScreen starts and cleared wherever that coroutine is stopped or
        /// ends, so a second watcher is not started beside a running one.
        /// </summary>
        private bool _dismissCoroutineStarted = false;

        private CustomLogProvider _logger;

        public FBManager() {
            _logger = LoggerController.Instance.Logger;
            _tokenWasUpdatedUntillSession = false;
        }
        
        /// <summary>
        /// Pushes a saved token and user id to the XSF server dependency before the refresh is
        /// requested; without a saved token, ExtendAccessToken does nothing.
        /// </summary>
        public override void Init() {
            base.Init();
            if (ObscuredPrefs.HasKey(ACCESS_TOKEN_KEY)) {
                _accessToken = ObscuredPrefs.GetString(ACCESS_TOKEN_KEY);
                _userId = ObscuredPrefs.GetString(USER_ID_KEY);
                XSFHttpManager.Instance.GetXsfServer().GetDependencyReference().UpdateFbToken(_accessToken);
                XSFHttpManager.Instance.GetXsfServer().GetDependencyReference().UpdateFbId(_userId);
            }
            ExtendAccessToken();
        }
        /// <summary>
        /// With a token and no successful refresh yet, it asks XSFProfileManager for a new token
        /// when online. When offline, it subscribes to NetworkStateChange so that
        /// OnChangeNetworkState retries once the network returns.
        /// </summary>
        public void ExtendAccessToken() {
            if (!string.IsNullOrEmpty(_accessToken) && !_tokenWasUpdatedUntillSession)
                if (XSFNetworkManager.Instance.IsNetworkAvailable)
                    XSFProfileManager.Instance.UpdateToken(UpdateTokenCallback);
                else
                    GEvents.AddListener<GE_Common.NetworkStateChange>(OnChangeNetworkState);
        }
        /// <summary>
        /// Answers with an OK HttpResult whose body is {"token","uid"} JSON and whose
        /// ClientRequestObject is tagObj. A token held in memory or in prefs is answered before
        /// this method returns. Without one, or with forceInit, an Init item is queued and
        /// InitCallback answers later, possibly after a login dialog.
        /// </summary>
        public void GetAccessToken(Action<HttpResult> callback, bool forceInit = false, object tagObj = null) {
            _logger.LogFormat(this, "GetAccessToken({0}, {1}, {2})", callback, forceInit, tagObj);

            Hashtable initObj;
            if (forceInit) {
                _logger.LogFormat(this, "forceInit");
                // The caller's callback and tag travel as the Init item's request object;
                // InitCallback reads them back by these two keys.
                initObj = new Hashtable();
                initObj.Add("callback", callback);
                initObj.Add("tag", tagObj);
                Init(InitCallback, initObj);
                return;
            }

            if (string.IsNullOrEmpty(_accessToken)) {
                if (ObscuredPrefs.HasKey(ACCESS_TOKEN_KEY)) {
                    _logger.LogFormat(this, "restore token from prefs");
                    // Only the fields are restored here; the SDK is not initialized and the XSF
                    // dependency is not updated on this path.
                    _accessToken = ObscuredPrefs.GetString(ACCESS_TOKEN_KEY);
                    _userId = ObscuredPrefs.GetString(USER_ID_KEY);

                    var result = new JSONObject {
                        {"token", _accessToken},
                        {"uid", _userId}
                    };

                    // For example, a stored token "t" with uid "7" gives the body
                    // {"token":"t","uid":"7"} and an OK state, with no exception.
                    var httpResult = new HttpResult(HttpResult.ResponseStatesEnum.OK, result.ToString(), null, tagObj);
                    callback?.Invoke(httpResult);
                }
                else {
                    _logger.LogFormat(this, "Init");
                    initObj = new Hashtable();
                    initObj.Add("callback", callback);
                    initObj.Add("tag", tagObj);
                    Init(InitCallback, initObj);
                }
            }
            else {
                _logger.LogFormat(this, "Return token");
                // if we already in game return access token in response
                var result2 = new JSONObject {
                    {"token", _accessToken},
                    {"uid", _userId}
                };

                var httpResult2 = new HttpResult(HttpResult.ResponseStatesEnum.OK, result2.ToString(), null, tagObj);
                callback?.Invoke(httpResult2);
            }
        }
        /// <summary>
        /// Facebook users get the invite dialog limited to friends who do not use the app, and the
        /// picked ids go to SendRequestCallback. Other users are asked to connect first, and
        /// ConnectFbCallback calls this again once the profile is a Facebook one.
        /// </summary>
        public void InviteFriends() {
            AnalyticsController.Instance.LogButtonClick("invite frieds");
            if (ProfileController.Instance.Current.User.Type == CalveVel.Users.UserType.Facebook)
            {
                var title = ScriptLocalization.Get("FB/Dialog/InviteFriends_dialogTitle");
                var filters = new List<object> { "app_non_users" };
                // Binds to the type 2 overload: the localized dialog title is passed as message,
                // the message text as data and the title text as title.
                AppRequest(title, null, filters, null, null, ScriptLocalization.Get("FB/Dialog/InviteFriends_msg"), ScriptLocalization.Get("FB/Dialog/InviteFriends_title"), SendRequestCallback);
            }
            else
            {
                ProfileController.Instance.ConnectFB(ConnectFbCallback, "MessagesView.InviteFriends");
            }
        }
        /// <summary>
        /// Subtype 0 with explicit recipients; StringParams hold message, objectId, data and title,
        /// and AppRequestInner reads them by exactly these indices.
        /// </summary>
        public void AppRequest(string message, OGActionType actionType, string objectId, string[] to, string data = "", string title = "", FacebookDelegate<IResult> callback = null) {
            _logger.LogFormat(this, "AppRequest type 0, message = {0}", message);
            CheckFB(new FBQueueItem(FBQueueItem.QueueItemType.AppRequest, 0, new string[] { message, objectId, data, title }, actionType, null, to, null, null, callback));
        }
        public void AppRequest(string message, OGActionType actionType, string objectId, List<object> filters = null,
            string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IResult> callback = null)
        {
            // Subtype 1 uses the same four-string layout as subtype 0 and keeps maxRecipients as
            // IntParams[0] for AppRequestInner.
            _logger.LogFormat(this, "AppRequest type 1, message = {0}", message);
            CheckFB(new FBQueueItem(FBQueueItem.QueueItemType.AppRequest, 1, new[] {message, objectId, data, title},
                actionType, excludeIds, null, new[] {maxRecipients}, filters, callback));
        }

        public void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IResult> callback = null) {
            // Subtype 2 has no objectId, so StringParams are message, data and title. Its indices
            // differ from subtypes 0 and 1, and its action is fixed to SEND.
            _logger.LogFormat(this, "AppRequest type 2, message = {0}", message);
            CheckFB(new FBQueueItem(FBQueueItem.QueueItemType.AppRequest, 2, new string[] { message, data, title }, OGActionType.SEND, excludeIds, to, new int?[] { maxRecipients }, filters, callback));
        }
        public void API(string query, HttpMethod method, FacebookDelegate<IResult> callback = null, Dictionary<string, string> formData = null) {
            // Subtype 0 carries the form as a dictionary; the WWWForm overload below is subtype 1,
            // and APIInner picks the matching FB.API call.
            _logger.LogFormat(this, "API type 1, query = {0}", query);
            CheckFB(new FBQueueItem(FBQueueItem.QueueItemType.API, 0, new[] { query }, method, formData, null, callback));
        }

        public void API(string query, HttpMethod method, FacebookDelegate<IResult> callback, WWWForm formData)
        {
            _logger.LogFormat(this, "API type 2, query = {0}", query);
            CheckFB(new FBQueueItem(FBQueueItem.QueueItemType.API, 1, new[] { query }, method, null, formData, callback));
        }

        public void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, 
            int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IResult> callback = null)
        {
            // StringParams are product, action, requestId, pricepointId and testCurrency;
            // IntParams are quantity, minimum and maximum, in the order PayInner reads them.
            _logger.LogFormat(this, "Pay({0})", product);
            CheckFB(new FBQueueItem(FBQueueItem.QueueItemType.Pay, new string[] {product, action, requestId, pricepointId, testCurrency},
                new int?[] {quantity, quantityMin, quantityMax}, callback));
        }

        public void ShareLink(string contentUrl, string contentTitle, string contentDescription, string photoUrl, FacebookDelegate<IShareResult> callback, string invocationSource = "")
        {
            _logger.LogFormat(this, "ShareLink({0}, {1}, {2})", contentTitle, contentDescription, photoUrl);
           // invocationSource, when non-empty, reaches CallFBLogin as "checkSource" and is logged
           // to analytics if a login dialog is shown.
           CheckFB(new FBQueueItem(FBQueueItem.QueueItemType.ShareLink, new string[] {contentUrl, photoUrl}, new[] {contentTitle, contentDescription}, callback), invocationSource);
        }

        /// <summary>
        /// Reports the SDK's login state, which can differ from whether this manager holds a token.
        /// </summary>
        public bool IsLoggedIn() {
            return FB.IsLoggedIn;
        }

        /// <summary>
        /// Queues an Init item whose response goes to initCallback; if another item is running, it
        /// waits its turn in the queue.
        /// </summary>
        private void Init(Action<HttpResult> initCallback, object requestObject) {
            _logger.LogFormat(this, "Init");
           _fbQueue.Add(new FBQueueItem(FBQueueItem.QueueItemType.Init, initCallback, requestObject));
           ProcessProfileQueue();
        }

        /// <summary>
        /// A token in prefs counts as known, but an uninitialized SDK still forces an Init item.
        /// For example, after a restart with a saved token, the first share is wrapped, InitInner
        /// calls FB.Init, and the share runs only after CheckInitCallback sees an OK result.
        /// </summary>
        private void CheckFB(FBQueueItem item, string from = "") {
            bool needInit = string.IsNullOrEmpty(_accessToken) && !ObscuredPrefs.HasKey(ACCESS_TOKEN_KEY);
            _logger.LogFormat(this, "CheckFB, need init - {0}", needInit);
            if (needInit || !FB.IsInitialized) {
                Hashtable requestObj = new Hashtable();

                requestObj.Add("nextItem", item);
                if (!string.IsNullOrEmpty(from))
                    requestObj.Add("checkSource", from);
                // CheckInitCallback answers this Init item and requeues nextItem, so the wrapped
                // request waits behind any login it triggers.
                _fbQueue.Add(new FBQueueItem(FBQueueItem.QueueItemType.Init, CheckInitCallback, requestObj));

                ProcessProfileQueue();
            } else {
                _fbQueue.Add(item);
                ProcessProfileQueue();
            }
        }
        /// <summary>
        /// Goes through CheckFB, so fetching the app token can first cause SDK init and a user
        /// login.
        /// </summary>
        public void GetAppToken(Action<HttpResult> callback, object requestObject) {
            _logger.LogFormat(this, "GetAppToken");
            CheckFB(new FBQueueItem(FBQueueItem.QueueItemType.AppToken, callback, requestObject));
        }
        /// <summary>
        /// An uninitialized SDK gets FB.Init, which continues in OnInitComplete. An initialized one
        /// without a token goes straight to OnInitComplete. With a token, the item ends at once
        /// through InvokeCallback.
        /// </summary>
        private void InitInner() {
            _logger.LogFormat(this, "InitInner");
            if (!FB.IsInitialized) {
                _logger.LogFormat(this, "FB is not initied, call FB.Init again");
                FB.Init(OnInitComplete, OnHideUnity);
            }
            else {
                FB.ActivateApp();
                if (string.IsNullOrEmpty(_accessToken)) {
                    _logger.LogFormat(this, "FB is initialized, but no token, call OnInitComplete");
                    OnInitComplete();
                }
                else {
                    _logger.LogFormat(this, "FB is initialized, token exists, invoke callback");
                    InvokeCallback();
                }
            }
        }

        /// <summary>
        /// Also the FB.Init completion callback. A logged-in SDK ends the Init item without a
        /// dialog; otherwise the login dialog is opened.
        /// </summary>
        private void OnInitComplete() {
            if (!FB.IsLoggedIn) {
                _logger.LogFormat(this, "Init complete, call CallFBLogin");
                CallFBLogin();
            }
            else {
                _logger.LogFormat(this, "already logged in, invoke callback");
                InvokeCallback();
            }
        }

        /// <summary>
        /// The SDK calls this when the game is hidden or shown; here it only logs.
        /// </summary>
        private void OnHideUnity(bool isGameShown) {
            _logger.LogFormat(this, "OnHideUnity");
        }

        private void CallFBLogin() {
            // Only Init items built by CheckFB carry "checkSource"; GetAccessToken's Hashtable has
            // no such key, so nothing is logged for it.
            var requestObj = _currentItem.ClientRequestObject as Hashtable;
            if (requestObj != null && requestObj.ContainsKey("checkSource")) {
                var source = requestObj["checkSource"].ToString();
                if (!string.IsNullOrEmpty(source))
                    AnalyticsController.Instance.LogFacebookConnectPresented(source);
            }

            // Stops a watcher left from an earlier login or resume, so its old deadline cannot end
            // this login.
            if (_dismissCoroutineStarted) {
                StopCoroutine(_dismissCoroutine);
                _dismissCoroutineStarted = false;
            }

            // Offline, the login is not attempted and the item ends with a NoNetwork error, which
            // InvokeCallback does not send to Debug.LogException.
            XSFNetworkManager.Instance.CheckNetworkState((checkResult, reqObject) => {
                if (checkResult) {
                    _logger.LogFormat(this, "CallFBLogin, _dismissTime = {0}", _dismissTime);
                    // For example, a login started at 100 s gives a deadline of 110 s; the watcher
                    // still waits until the app reports a resume before it can act.
                    _dismissTime = UnityEngine.Time.timeSinceLevelLoad + 10f;
                    _dismissCoroutine = StartCoroutine(DismissLoadingScreen());
                    var perms = new List<string>() {"public_profile", "user_friends"};
                    // A result that arrives after the watcher has reset the queue belongs to an
                    // item already ended, so it must not end the one now current.
                    var loginItem = _currentItem;
                    FB.LogInWithReadPermissions(perms, result => {
                        if (_currentItem == loginItem)
                            LoginCallback(result);
                    });
                }
                else {
                    _errorResponse = "FBManager login error: No network";
                    _exceptionType = XSFHttpResultException.XSFHttpResultExceptionType.NoNetwork;
                    InvokeCallback();
                }
            });
        }
        /// <summary>
        /// Picks the FB.AppRequest overload that matches the subtype set by the public AppRequest
        /// overloads; the SDK result ends the item in InvokeCallback(IResult).
        /// </summary>
        private void AppRequestInner() {
            _logger.LogFormat(this, "AppRequestInner, {0}", _currentItem.ItemSubType);
            if (_currentItem.ItemSubType == 0) {
                FB.AppRequest(_currentItem.StringParams[0], _currentItem.ActionType, _currentItem.StringParams[1], _currentItem.To, _currentItem.StringParams[2], _currentItem.StringParams[3], InvokeCallback);
            }
            else if (_currentItem.ItemSubType == 1) {
                FB.AppRequest(_currentItem.StringParams[0], _currentItem.ActionType, _currentItem.StringParams[1], _currentItem.Filters, _currentItem.ExcludeIds, _currentItem.IntParams[0], _currentItem.StringParams[2], _currentItem.StringParams[3], InvokeCallback);


            } 
            else if (_currentItem.ItemSubType == 2) {
                FB.AppRequest(_currentItem.StringParams[0], _currentItem.To, _currentItem.Filters, _currentItem.ExcludeIds, _currentItem.IntParams[0], _currentItem.StringParams[1], _currentItem.StringParams[2], InvokeCallback);
            }
        }

        /// <summary>
        /// Subtype 0 sends the dictionary form and subtype 1 the WWWForm; either result ends the
        /// item in InvokeCallback(IResult).
        /// </summary>
        private void APIInner() {
            _logger.LogFormat(this, "APIInner");
            if (_currentItem.ItemSubType == 0) {
                FB.API(_currentItem.StringParams[0], _currentItem.Method, InvokeCallback, _currentItem.FormData);
            }
            else if (_currentItem.ItemSubType == 1) {
                FB.API(_currentItem.StringParams[0], _currentItem.Method, InvokeCallback, _currentItem.WWWFormData);
            }
        }

        private void PayInner() {
            _logger.LogFormat(this, "PayInner");
            // A null quantity is sent as -1; the minimum and maximum go through as nullable
            // values.
            FB.Canvas.Pay(_currentItem.StringParams[0], // product
                _currentItem.StringParams[1], // action
                _currentItem.IntParams[0] == null ? -1 : (int) _currentItem.IntParams[0],
                _currentItem.IntParams[1],
                _currentItem.IntParams[2],
                _currentItem.StringParams[2], // requestId
                _currentItem.StringParams[3], // pricepointId
                _currentItem.StringParams[4], // TestCurrency
                InvokeCallback);
        }

        /// <summary>
        /// Requests an app access token with the client-credentials grant; the app id and
        /// credentials are chosen by BuildDataSettings.Get.useTestServer.
        /// </summary>
        private void AppTokenInner()
        {
            _logger.LogFormat(this, "AppTokenInner");
            string url = "https://graph.facebook.com/oauth/access_token?client_id=" + (BuildDataSettings.Get.useTestServer ? "YOUR_TEST_FB_APP_ID" : "YOUR_FB_APP_ID") + "&client_secret=" 
                + (BuildDataSettings.Get.useTestServer ? "YOUR_TEST_FB_APP_SECRET" :"YOUR_FB_APP_SECRET") +"&grant_type=client_credentials";
            // Started by method name, so MakeWWWRequest must keep that exact name; the coroutine's
            // InvokeCallback ends the item.
            StartCoroutine("MakeWWWRequest", url);
        }

        /// <summary>
        /// Forces the feed dialog and builds a link to the share page. Title and description come
        /// from StringParams[0] and [1], and the image from To[1]; the pieces are separated by
        /// "||".
        /// </summary>
        private void ShareLinkInner()
        {
            if (FB.Mobile.ShareDialogMode != ShareDialogMode.FEED)
                FB.Mobile.ShareDialogMode = ShareDialogMode.FEED;
            var targetUrl = string.Format("{0}?meta=og:type=website||og:title={1}||og:description={2}||og:image:url={3}||fb:app_id={4}&redirecturl={5}",
                "http://share.example/fbshare",
                !string.IsNullOrEmpty(_currentItem.StringParams[0]) ? EscapeSymbols(_currentItem.StringParams[0]) : string.Empty,
                !string.IsNullOrEmpty(_currentItem.StringParams[1]) ? EscapeSymbols(_currentItem.StringParams[1]) : string.Empty,
                !string.IsNullOrEmpty(_currentItem.To[1]) ? EscapeSymbols(_currentItem.To[1]) : null, 
                BuildDataSettings.Get.useTestServer ? "YOUR_TEST_FB_APP_ID" : "YOUR_FB_APP_ID",
                GameplaySettings.Share.UrlRedirect);
                                                    
            // A share ends through InvokeShareCallback, which calls the item's ShareCallback
            // rather than Callback.
            FB.ShareLink(new Uri(targetUrl), callback: InvokeShareCallback);
        }

        private string EscapeSymbols(string targetString) {
            return targetString;
        }

        private static string StripQuery(string url) {
            if (string.IsNullOrEmpty(url)) return url;
            var queryStart = url.IndexOf('?');
            return queryStart < 0 ? url : url.Substring(0, queryStart);
        }

        /// <summary>
        /// Polls the request, extracts the token, and ends the AppToken item through InvokeCallback
        /// with either the token or an accumulated error text.
        /// </summary>
        private IEnumerator MakeWWWRequest(string url) {
            _logger.LogFormat(this, "MakeWWWRequest({0})", StripQuery(url));
            _wwwRequest = new WWW(url);
            // A 20-second timeout, also by method name; if it fires first, DisposeCurrentRequest
            // ends the item with a timeout error.
            Invoke("DisposeCurrentRequest", 20);

            while (!_wwwRequest.isDone) {
                // A wait this short resumes on the next frame at the earliest, so the check runs
                // about once per frame.
                yield return new WaitForSeconds(0.001f);
            }
            _logger.LogFormat(this, "MakeWWWRequest complete, wwwRequest.error = {0}", _wwwRequest.error);

            if (string.IsNullOrEmpty(_wwwRequest.error))
            {
                try {
                    // Keeps everything after the first "access_token=". For example, a body of
                    // "access_token=abc" yields "abc".
                    _serverResponse = _wwwRequest.text.Substring(_wwwRequest.text.IndexOf("access_token=", StringComparison.Ordinal) +
                                                                 "access_token=".Length);
                }
                catch (Exception e) {
                    // Appends rather than replaces; ProcessProfileQueue clears the text when each
                    // item starts.
                    _errorResponse += "get token error (e: " + e + "): " + _wwwRequest.text + "). Url:" + StripQuery(url) +
                                      Environment.NewLine;
                }
            } else {
                _errorResponse += "get token error (_wwwRequest.Error = " + _wwwRequest.error + "). Url:" + StripQuery(url) + Environment.NewLine;
            }

            // Cancels the pending timeout so it cannot fire later and end whatever item is current
            // by then.
            if (IsInvoking("DisposeCurrentRequest"))
                CancelInvoke("DisposeCurrentRequest");

            InvokeCallback();
        }

        /// <summary>
        /// Cancelled or null results send nothing. Otherwise the "to" ids picked in the dialog are
        /// reported to the server through XSFProfileManager.InviteFriend.
        /// </summary>
        private void SendRequestCallback(IResult result) {
            if (result != null && !result.Cancelled) {
                var response = JSONObject.Parse(result.RawResult);
                if (response != null && response.ContainsKey("to")) {
                    // GetArray gives null when "to" is not an array, which sends control to the
                    // string branch below.
                    var toIds = response.GetArray("to");
                    if (toIds != null)
                    {
                        // An empty array sends no invite call.
                        if (toIds.Length > 0) {
                            var ids = new List<string>();
                            foreach (var toId in toIds) 
                                ids.Add(toId.Str);
                            XSFProfileManager.Instance.InviteFriend(ids.ToArray(), InviteFriendsCallback, null);
                        }
                    }
                    else //  Android
                    {                           
                        var toIds1 = response.GetString("to");
                        if (toIds1 != null)
                        {
                            // For example, "11,22" becomes the two ids "11" and "22".
                            XSFProfileManager.Instance.InviteFriend(toIds1.Split(','), InviteFriendsCallback, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only logs failures; the invite flow gets no further answer.
        /// </summary>
        private void InviteFriendsCallback(HttpResult httpResult) {
            if (httpResult.ResponseState != HttpResult.ResponseStatesEnum.OK)
                Debug.LogException(httpResult.ResponseException);
        }
        private void ConnectFbCallback(BubbleBirds5.Model.Profile.Profile profile) {
            if (profile != null && profile.User.Type == CalveVel.Users.UserType.Facebook)
                InviteFriends();
        }
        /// <summary>
        /// Answers GetAccessToken's Init item. It saves the SDK token when the result is OK and one
        /// exists, then hands the caller an HttpResult shaped like the synchronous answer.
        /// </summary>
        private void InitCallback(HttpResult httpResult) {
            _logger.LogFormat(this, "InitCallback({0});", httpResult.ResponseString);
            // On a failed or cancelled login nothing is saved, so the JSON below carries whatever
            // the fields hold, which is empty after a cancel.
            if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK && AccessToken.CurrentAccessToken != null)
                SaveAccessToken(AccessToken.CurrentAccessToken.TokenString, AccessToken.CurrentAccessToken.UserId);

            var initObj = httpResult.ClientRequestObject as Hashtable;
            var callback = initObj["callback"] as Action<HttpResult>;

            // Swaps the internal Hashtable for the caller's own tag, matching what
            // GetAccessToken's direct path returns.
            httpResult.ClientRequestObject = initObj["tag"];
            var result = new JSONObject {
                {"token", _accessToken},
                {"uid", _userId}
            };
            // Replaces the body even on error, where it would read "Error"; ResponseState and
            // ResponseException are left unchanged.
            httpResult.ResponseString = result.ToString();

            callback?.Invoke(httpResult);
        }
        private void OnChangeNetworkState(GE_Common.NetworkStateChange state) {
            if (state.isNetworkAvaliable)
            {
                // Unsubscribes before requesting, so one reconnect starts one refresh.
                GEvents.RemoveListener<GE_Common.NetworkStateChange>(OnChangeNetworkState);
                XSFProfileManager.Instance.UpdateToken(UpdateTokenCallback);
            }
        }
        /// <summary>
        /// Expects JSON whose "message" holds the new token. A non-OK result or an empty token
        /// leaves the once-per-session flag unset, so a later ExtendAccessToken tries again.
        /// </summary>
        private void UpdateTokenCallback(HttpResult result) {
            if (result.ResponseState == HttpResult.ResponseStatesEnum.OK) {
                var js = JSONObject.Parse(result.ResponseString);
                if (js != null && js.ContainsKey("message")) {
                    var token = js.GetString("message");
                    if (!string.IsNullOrEmpty(token)) {
                        _tokenWasUpdatedUntillSession = true;
                        SaveAccessToken(token);
                    }
                }
            }
        }

        /// <summary>
        /// An empty token keeps the current one. An empty userId keeps the current id, or reloads
        /// it from prefs when the field is empty. ObscuredPrefs.Save at the end writes every change
        /// made here.
        /// </summary>
        private void SaveAccessToken(string token, string userId = "") {
            _logger.LogFormat(this, "SaveAccessToken({0}, {1})", string.IsNullOrEmpty(token) ? "empty" : "***", userId);
            if (!string.IsNullOrEmpty(token)) {
                _accessToken = token;
                ObscuredPrefs.SetString(ACCESS_TOKEN_KEY, token);
                XSFHttpManager.Instance.GetXsfServer().GetDependencyReference().UpdateFbToken(_accessToken);
                _logger.LogFormat(this, "Token set to prefs");
            }

            if (!string.IsNullOrEmpty(userId)) {
                _userId = userId;
                ObscuredPrefs.SetString(USER_ID_KEY, _userId);
                _logger.LogFormat(this, "UID set to prefs");
            } else {
                if (string.IsNullOrEmpty(_userId))
                    _userId = ObscuredPrefs.GetString(USER_ID_KEY);
            }

            // Initializes the SDK when needed; its completion callback only logs and starts no
            // queue item.
            if (!FB.IsInitialized)
                FB.Init(UpdateTokenInitCallback, OnHideUnity);

            ObscuredPrefs.Save();
        }
        /// <summary>
        /// On a successful init, the SDK's token, when it has one, is saved first and the wrapped
        /// request is queued after it. Any failure answers the wrapped share's callback with a
        /// cancelled "FB login canceled" result; InvokeCallback, which called this, then frees the
        /// queue.
        /// </summary>
        private void CheckInitCallback(HttpResult httpResult) {
            _logger.LogFormat(this, "CheckInitCallback({0});", httpResult.ResponseString);
            if (httpResult.ClientRequestObject is Hashtable initObj)
            {
                if (initObj.Contains("nextItem"))
                {
                    var nextItem = initObj["nextItem"] as FBQueueItem;

                    if (nextItem != null) {
                        if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK) {
                            if (AccessToken.CurrentAccessToken != null)
                                SaveAccessToken(AccessToken.CurrentAccessToken.TokenString,
                                    AccessToken.CurrentAccessToken.UserId);
                            _fbQueue.Add(nextItem);
                            // _isBusy is still true here, so this call returns at once; the item
                            // starts when InvokeCallback, which called this, clears the flag and
                            // processes the queue.
                            ProcessProfileQueue();
                        }
                        else if (nextItem.ShareCallback != null)
                            nextItem.ShareCallback(new ShareResult(new ResultContainer("{\"cancelled\":true,\"message\":\"FB login canceled\"}")));
                        return;
                    }
                }
            }
            InvokeCallback();
        }
        /// <summary>
        /// Stops the watcher, then ends the Init item. An SDK error and a missing login become
        /// HttpException errors, and a cancel becomes UserCancel. Success ends the item with no
        /// error.
        /// </summary>
        private void LoginCallback(IResult result) {
            _logger.LogFormat(this, "ReadLoginCallback({0})", result.RawResult);
            if (_dismissCoroutineStarted) {
                StopCoroutine(_dismissCoroutine);
                _dismissCoroutineStarted = false;
            }

            if (result.Error != null) {
                _errorResponse = string.Format("FBManager login: ERROR! {0}", result.RawResult);
                _exceptionType = XSFHttpResultException.XSFHttpResultExceptionType.HttpException;
                InvokeCallback();
            }
            else {
                if (result.Cancelled) {
                    _errorResponse = string.Format("FBManager login: cancelled by user. {0}", result.RawResult);
                    _exceptionType = XSFHttpResultException.XSFHttpResultExceptionType.UserCancel;
                    // Clearing both the keys and the fields makes CheckFB and GetAccessToken treat
                    // the user as never logged in next time.
                    ObscuredPrefs.DeleteKey(ACCESS_TOKEN_KEY);
                    _accessToken = string.Empty;
                    ObscuredPrefs.DeleteKey(USER_ID_KEY);
                    _userId = string.Empty;
                    InvokeCallback();
                }
                else {
                    if (!FB.IsLoggedIn) {
                        _errorResponse = string.Format("FBManager login: no errors, but user is not logged in! {0}", result.RawResult);
                        _exceptionType = XSFHttpResultException.XSFHttpResultExceptionType.HttpException;
                        InvokeCallback();
                    }
                    else {
                        _logger.LogFormat(this, "Login complete, invoke callback");
                        // Written without ObscuredPrefs.Save. The fields are filled afterwards by
                        // the SaveAccessToken call in InitCallback or CheckInitCallback, which
                        // also flushes prefs.
                        ObscuredPrefs.SetString(ACCESS_TOKEN_KEY, AccessToken.CurrentAccessToken.TokenString);
                        ObscuredPrefs.SetString(USER_ID_KEY, AccessToken.CurrentAccessToken.UserId);
                        InvokeCallback();
                    }
                }
            }
        }
        private void UpdateTokenInitCallback() {
            _logger.LogFormat(this, "UpdateTokenInitCallback");
        }
        /// <summary>
        /// Ends AppRequest, API and Pay items with the SDK result as given, then frees the queue.
        /// </summary>
        private void InvokeCallback(IResult result) {
            _logger.LogFormat(this, "InvokeCallback({0})", result == null ? "null" : result.RawResult);
            if (_currentItem != null && _currentItem.Callback != null)
                _currentItem.Callback(result);
            _isBusy = false;
            ProcessProfileQueue();
        }
        /// <summary>
        /// The share counterpart of InvokeCallback(IResult), also used to end ShareLink items.
        /// </summary>
        private void InvokeShareCallback(IShareResult result) {
            _logger.LogFormat(this, "InvokeShareCallback({0})", result == null ? "null" : result.RawResult);
            if (_currentItem != null && _currentItem.ShareCallback != null)
                _currentItem.ShareCallback(result);
            _isBusy = false;
            ProcessProfileQueue();
        }
        /// <summary>
        /// Ends Init and AppToken items and every failure path. A non-empty _errorResponse yields
        /// an Error result with body "Error"; otherwise the result is OK with _serverResponse. For
        /// example, a cancelled login gives Error with UserCancel and is not sent to
        /// Debug.LogException.
        /// </summary>
        private void InvokeCallback() {
            _logger.LogFormat(this, "InvokeCallback, sr = {0}, er = {1}", string.IsNullOrEmpty(_serverResponse) ? "empty" : "***", _errorResponse);
            if (_currentItem != null && _currentItem.ResponseCallback != null) {
                HttpResult result;
                if (!string.IsNullOrEmpty(_errorResponse)) {
                    if (_exceptionType != XSFHttpResultException.XSFHttpResultExceptionType.NoNetwork && 
                        _exceptionType != XSFHttpResultException.XSFHttpResultExceptionType.UserCancel)
                        Debug.LogException(new Exception(string.Format("FBManager handled exception: {0}, {1}, {2}", _exceptionType, _errorResponse, _serverResponse)));
                    var exception = new XSFHttpResultException(_exceptionType, _errorResponse);
                    result = new HttpResult(HttpResult.ResponseStatesEnum.Error, "Error", exception,
                        _currentItem.ClientRequestObject);
                }
                else
                    result = new HttpResult(HttpResult.ResponseStatesEnum.OK, _serverResponse, null,
                        _currentItem.ClientRequestObject);

                // A throwing callback is logged instead of escaping, so the busy flag is still
                // cleared and the queue continues.
                try {
                   
                    _currentItem.ResponseCallback(result);
                }
                catch (Exception e)
                {
                    Debug.LogException(new Exception(string.Format("FBManager, InvokeCallback exception = {0}, response: {1} ,  error: {2}", e, result.ResponseString, result.ResponseException)));
                }
            }

            _isBusy = false;
            ProcessProfileQueue();
        }

        /// <summary>
        /// Reached from the 20-second timeout and from ResetFBQueue; either way, the current item
        /// ends with a timeout error.
        /// </summary>
        private void DisposeCurrentRequest() {
            _logger.LogFormat(this, "DisposeCurrentRequest");
            if (_wwwRequest != null) {
                _errorResponse = "Timeout error: request is too long. URL:" + StripQuery(_wwwRequest.url);
                _wwwRequest.Dispose();
            } else {
                _errorResponse = "Timeout error: request is too long. _wwwRequest IS NULL";
            }
            CancelInvoke("DisposeCurrentRequest");
            InvokeCallback();
        }

        /// <summary>
        /// Ends only the current item; queued items stay and start next. Clearing the foreground
        /// flag makes the next watcher wait for a fresh resume.
        /// </summary>
        private void ResetFBQueue() {
            _logger.LogFormat(this, "ResetFBQueue");
            _dismissCoroutineStarted = false;
            DisposeCurrentRequest();
            _appIsInForeground = false;
        }

        /// <summary>
        /// Does nothing while an item is running. Otherwise it takes the head item and runs it; an
        /// empty queue leaves _currentItem null.
        /// </summary>
        private void ProcessProfileQueue() {
            _logger.LogFormat(this, "ProcessProfileQueue isBusy = {0}, _fbQueue.Count = {1}", _isBusy, _fbQueue.Count);
            if (_isBusy) return;

            if (_fbQueue.Count > 0) {
                _isBusy = true;
                _currentItem = _fbQueue[0];
                _fbQueue.RemoveAt(0);
                // The error and response texts are cleared for each new item so a failure or an app
                // token from the previous item is not reported again. _exceptionType is not cleared
                // here, so it keeps its last value until something overwrites it.
                ReInitVariables();
                _logger.LogFormat(this, "ProcessProfileQueue _currentItem.ItemType = {0}", _currentItem.ItemType);
                switch (_currentItem.ItemType) {
                    case FBQueueItem.QueueItemType.Init:
                        InitInner();
                        break;
                    case FBQueueItem.QueueItemType.AppRequest:
                        AppRequestInner();
                        break;
                    case FBQueueItem.QueueItemType.API:
                        APIInner();
                        break;
                    case FBQueueItem.QueueItemType.Pay:
                        PayInner();
                        break;
                    case FBQueueItem.QueueItemType.AppToken:
                        AppTokenInner();
                        break;
                    case FBQueueItem.QueueItemType.ShareLink:
                        ShareLinkInner();
                        break;
                    default:
                        // An unknown item type is skipped, and the next item is tried at once.
                        _isBusy = false;
                        ProcessProfileQueue();
                        break;
                }
            }
            else _currentItem = null;
        }

        private void ReInitVariables() {
            _errorResponse = string.Empty;
            _serverResponse = string.Empty;
        }

        /// <summary>
        /// Marks the app as activated only when the SDK is already initialized; otherwise InitInner
        /// does it later.
        /// </summary>
        private void Awake() {
            if (FB.IsInitialized) FB.ActivateApp();
        }

        /// <summary>
        /// Checks once per second. For example, with a deadline of 110 s and a resume already
        /// reported, the first check after 110 s ends the current item through ResetFBQueue and
        /// stops.
        /// </summary>
        private IEnumerator DismissLoadingScreen() {
            _logger.LogFormat(this, "DismissLoadingScreen dismissCoroutine started");
            _dismissCoroutineStarted = true;
            while (true) {
                if (UnityEngine.Time.timeSinceLevelLoad > _dismissTime && _appIsInForeground) {
                    _logger.LogFormat(this, "DismissLoadingScreen ResetFBQueue");
                    ResetFBQueue();
                    break;
                }

                _logger.LogFormat(this, "DismissLoadingScreen {0} > {1} && {2}", UnityEngine.Time.timeSinceLevelLoad, _dismissTime,
                    _appIsInForeground);
                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// Acts only on a change of state, because the field equals pause only when the report
        /// differs from what is recorded. For example, a resume at 200 s while the field is false
        /// moves the deadline to 210 s, starts the watcher if none runs, and marks the app
        /// foreground.
        /// </summary>
        private void OnApplicationPause(bool pause) {
            if (_appIsInForeground == pause) {
                if (!pause) {
                    _dismissTime = UnityEngine.Time.timeSinceLevelLoad + 10f;
                    if (!_dismissCoroutineStarted)
                        _dismissCoroutine = StartCoroutine(DismissLoadingScreen());
                }

                _appIsInForeground = !pause;
            }
            _logger.LogFormat(this, "OnApplicationPause pause = {0}, _appIsInForeground = {1}, _dismissTime = {2}", pause,
                _appIsInForeground, _dismissTime);
        }
    }
}
