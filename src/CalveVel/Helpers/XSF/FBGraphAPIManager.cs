/*
 * Builds Graph API queries and sends them through HttpRequestManager. GetFriends and
 * GetInventableFriends form a query with a field list and a limit, and API appends the access
 * token and sends it, packing the caller's callback and tag into a Hashtable as the request's
 * client object. ResponseCallback later unpacks that table, puts the tag back as
 * ClientRequestObject and invokes the callback for both successful and failed responses, logging
 * the exception only on failure.
 */
using System;
using System.Collections;
using UnityEngine;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Singleton;

namespace CalveVel.Helpers.XSF
{
	/// <summary>
	/// FB Graph API manager.
	/// </summary>
	public class FBGraphAPIManager : PermanentSingleton<FBGraphAPIManager>
	{
		#region Constant Fields

		//https://developers.facebook.com/docs/facebook-login/guides/advanced/manual-flow/
		//https://developers.facebook.com/docs/graph-api/using-graph-api
		private const string GraphUrl = "https://graph.facebook.com";

		#endregion

		public void API(string request, string accessToken, Action<HttpResult> callback = null, object tagObj = null)
		{
			// The token is joined with "&", so request must already hold a query string; both
			// getters start one with "?". For maxCount 25 the query ends in
			// "limit=25&access_token=" followed by the token.
			string urlReq = string.Format("{0}&access_token={1}", request, accessToken);
			// The Hashtable travels as the client request object and is read back in
			// ResponseCallback, so the keys "callback" and "tag" must match there.
			PermanentSingleton<HttpRequestManager>.Instance.MakeWWWRequest(new RequestItem(urlReq), ResponseCallback, null
				, new Hashtable()
					{
						{ "callback", callback }
						,{ "tag", tagObj }
					}
				);
		}

		private void ResponseCallback(HttpResult httpResult)
		{
			var clientParams = httpResult.ClientRequestObject as Hashtable;
			// A null or non-matching callback entry yields null, and the result then reaches no
			// caller.
			var callBack = clientParams["callback"] as Action<HttpResult>;
			if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK) {
				// The Hashtable is swapped for the caller's tag, so callbacks see their own tag,
				// not the internal table.
				httpResult.ClientRequestObject = clientParams["tag"];
				if (callBack != null)
					callBack(httpResult);
			} else {
				// Failures still reach the callback, which must check ResponseState itself.
				Debug.LogException(httpResult.ResponseException);
				httpResult.ClientRequestObject = clientParams["tag"];
				if (callBack != null)
					callBack(httpResult);
			}
		}

		/// <summary>
		/// Gets the inventable friends.
		/// </summary>
		/// <param name="maxCount">Max count.</param>
		/// <param name="accessToken">Access token.</param>
		/// <param name="callback">Unity main thread callback action.</param>
		public void GetInventableFriends(int maxCount, string accessToken, Action<HttpResult> callback = null, object tagObj = null)
		{
			var urlReq = string.Format("{0}/me/invitable_friends?fields=id,name,picture&limit={1}", GraphUrl, maxCount);
			API(urlReq, accessToken, callback, tagObj);
		}

		/// <summary>
		/// Gets the friends.
		/// </summary>
		/// <param name="maxCount">Max count.</param>
		/// <param name="accessToken">Access token.</param>
		/// <param name="callback">Unity main thread callback action.</param>
		public void GetFriends(int maxCount, string accessToken, Action<HttpResult> callback = null, object tagObj = null)
		{
			var urlReq = string.Format("{0}/me/friends?fields=id,name,picture&limit={1}", GraphUrl, maxCount);
			API(urlReq, accessToken, callback, tagObj);
		}
	}
}
