// Stand-in for the Facebook SDK's FB class: a sign-in service that reports not logged in, and answers every request with an error result, until a test's own FB.TestLogIn call logs a user in.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        private const string NotLoggedInError = "not logged in";

        private static int _lastRequestId;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            Debug.Log("[FB stand-in] Init");
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void ActivateApp()
        {
            Debug.Log("[FB stand-in] ActivateApp");
        }

        /// <summary>
        /// No login dialog exists here: without a test login the answer is an error with no token.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Debug.LogFormat("[FB stand-in] LogInWithReadPermissions({0})", permissions == null ? string.Empty : string.Join(",", permissions));
            if (callback == null)
                return;

            if (!IsLoggedIn)
                callback(new LoginResult(Failure()));
            else
                callback(new LoginResult(Success(string.Format("{{\"user_id\":\"{0}\",\"access_token\":\"{1}\"}}",
                    AccessToken.CurrentAccessToken.UserId, AccessToken.CurrentAccessToken.TokenString))));
        }

        /// <summary>
        /// A successful answer holds an empty "data" list, the shape the friend lists are read in.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
        {
            Debug.LogFormat("[FB stand-in] API({0} {1})", method, StripQuery(query));
            AnswerApi(callback);
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData)
        {
            Debug.LogFormat("[FB stand-in] API({0} {1}, form)", method, StripQuery(query));
            AnswerApi(callback);
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to,
            string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Debug.LogFormat("[FB stand-in] AppRequest({0}, {1}, {2})", message, actionType, objectId);
            AnswerAppRequest(to, callback);
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            Debug.LogFormat("[FB stand-in] AppRequest({0}, {1}, {2}, filters)", message, actionType, objectId);
            AnswerAppRequest(null, callback);
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            Debug.LogFormat("[FB stand-in] AppRequest({0})", message);
            AnswerAppRequest(to, callback);
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "",
            Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Debug.LogFormat("[FB stand-in] ShareLink({0})", contentURL == null ? string.Empty : StripQuery(contentURL.ToString()));
            if (callback == null)
                return;

            if (!IsLoggedIn)
                callback(new ShareResult(Failure()));
            else
                callback(new ShareResult(Success(string.Format("{{\"postId\":\"{0}\"}}", NextRequestId()))));
        }

        /// <summary>
        /// Test hook: logs a user in with the given id, so later calls answer with success. The token
        /// issued is "USER_ID|RANDOM": the game-server stand-in reads the user id from it, as the real
        /// server asks Facebook whose token it is.
        /// </summary>
        public static void TestLogIn(string userId)
        {
            AccessToken.CurrentAccessToken = new AccessToken(userId + "|" + Guid.NewGuid().ToString("N"), userId);
        }

        /// <summary>
        /// Test hook: puts the stand-in back to its first state (not initialized, not logged in).
        /// </summary>
        public static void TestReset()
        {
            AccessToken.CurrentAccessToken = null;
            IsInitialized = false;
            Mobile.ShareDialogMode = ShareDialogMode.AUTOMATIC;
        }

        public static class Mobile
        {
            public static ShareDialogMode ShareDialogMode { get; set; }
        }

        public static class Canvas
        {
            /// <summary>
            /// Payments stay unpaid: the answer is always an error result.
            /// </summary>
            public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null,
                int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null,
                FacebookDelegate<IPayResult> callback = null)
            {
                Debug.LogFormat("[FB stand-in] Canvas.Pay({0}, {1}, {2})", product, action, quantity);
                if (callback != null)
                    callback(new PayResult(new ResultContainer("{\"error\":\"payments are not available\"}", "payments are not available", false)));
            }
        }

        private static void AnswerApi(FacebookDelegate<IGraphResult> callback)
        {
            if (callback == null)
                return;

            callback(new GraphResult(IsLoggedIn ? Success("{\"data\":[]}") : Failure()));
        }

        /// <summary>
        /// A successful answer names the request and, when recipients were given, lists them in
        /// "to" as one comma-separated string.
        /// </summary>
        private static void AnswerAppRequest(IEnumerable<string> to, FacebookDelegate<IAppRequestResult> callback)
        {
            if (callback == null)
                return;

            if (!IsLoggedIn)
            {
                callback(new AppRequestResult(Failure()));
                return;
            }

            var raw = to == null
                ? string.Format("{{\"request\":\"{0}\"}}", NextRequestId())
                : string.Format("{{\"request\":\"{0}\",\"to\":\"{1}\"}}", NextRequestId(), string.Join(",", to));
            callback(new AppRequestResult(Success(raw)));
        }

        /// <summary>
        /// Nothing was done, so the answer is both an error and cancelled.
        /// </summary>
        private static ResultContainer Failure()
        {
            return new ResultContainer("{\"error\":\"" + NotLoggedInError + "\",\"cancelled\":true}", NotLoggedInError, true);
        }

        private static ResultContainer Success(string raw)
        {
            return new ResultContainer(raw);
        }

        private static string NextRequestId()
        {
            _lastRequestId++;
            return _lastRequestId.ToString();
        }

        /// <summary>
        /// Queries may carry an access token, which stays out of the log.
        /// </summary>
        private static string StripQuery(string url)
        {
            if (string.IsNullOrEmpty(url))
                return url;
            var queryStart = url.IndexOf('?');
            return queryStart < 0 ? url : url.Substring(0, queryStart);
        }
    }
}
