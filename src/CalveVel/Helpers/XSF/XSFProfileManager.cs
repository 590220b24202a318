/*
 * Wraps the XSF server and Facebook calls for profile, leaderboard, invite and gift operations
 * behind one singleton that reports outcomes through Action<HttpResult> callbacks. SetDependency
 * must run first, because the request methods call the stored ICustomXsfServer and read shared
 * session data (SID, Facebook token and id) from its GetDependencyReference(). Public methods
 * build their JSON bodies by string formatting and pass them to one of the server's Run*Request
 * methods. Both the success and the error lambdas route into InvokeCallback, which turns a
 * response string or error text into an OK or Error HttpResult. Initialization is a chain:
 * Facebook access token, then stored token and id, then Facebook auth, then stored SID.
 */
namespace CalveVel.Helpers.XSF
{
    using System.Collections.Generic;
    using System;
    using System.Collections;
    using Boomlagoon.JSON;
    using UnityEngine;
    using Http;
    using Calvevel.Xsf.ClientModules.Profile;
    using Calvevel.Xsf.ClientModules.User;
    using Calvevel.Xsf.ClientModules.Invite;
    using Calvevel.Xsf.ClientModules.Do;
    using BubbleBirds5.Logger;
    using Melteria.XsfClient.Models.Request;
    using Melteria.XsfClient.Models.Response.Error;
    using Helpers.XSF.Model;
    using Helpers.Singleton;
    using XSF.ClientModules.Scores;
    using XSF.ClientModules.CheckToken;
    using XSF.ClientModules.GraphApi;
    using XSF.ClientModules.Invite;
    using XSF.ClientModules.Do;

    public sealed class XSFProfileManager : PermanentSingleton<XSFProfileManager>, IXsfProfileManager
    {
        // Shortcut to current instance of dependency
        private ICustomXsfServer _serverReference;

        /// <summary>
        /// Set only after an anonymous auth request succeeds in GetAuthCookie; the setter is
        /// private and nothing in this class sets it back to false.
        /// </summary>
        public bool IsAnonimusCookieExist { get; private set; }

        /// <summary>
        /// Until this runs _serverReference is null, and any method that uses it throws
        /// NullReferenceException.
        /// </summary>
        public void SetDependency(ICustomXsfServer serverReference)
        {
            _serverReference = serverReference;
        }

        #region Main methods

        /// <summary>
        /// Initializes the XSF profile through the social network access token.
        /// </summary>
        /// <param name="initCallback">Init callback.</param>
        /// <param name="clientRequestObject">Client request object.</param>
        public void InitXsfProfile(Action<HttpResult> initCallback, Hashtable clientRequestObject)
        {
            // Packs the caller's callback and object under the keys "callback" and "tag";
            // GetAccessTokenInitCallback reads exactly these keys back from the result's
            // ClientRequestObject to continue the chain.
            Hashtable requestTable = new Hashtable();
            requestTable.Add("callback", initCallback);
            requestTable.Add("tag", clientRequestObject);

            // The outcome is not returned here; it is delivered by GetAccessTokenInitCallback,
            // which either reports the token failure or goes on to the Facebook auth request.
            PermanentSingleton<FBManager>.Instance.GetAccessToken(GetAccessTokenInitCallback, false, requestTable);
        }

        /// <summary>
        /// Gets the authentication cookie.
        /// </summary>
        /// <param name="getCookieCallback">Get cookie callback.</param>
        public void GetAuthCookie(Action<HttpResult> getCookieCallback)
        {
            // With a null callback the method does nothing: neither the cached SID lookup nor an
            // anonymous auth request happens.
            if (getCookieCallback != null)
            {
                // A non-empty cached SID is handed back directly, with a null request object and
                // without the destroyed-target check that InvokeCallback performs.
                if (!string.IsNullOrEmpty(_serverReference.GetDependencyReference().XsfSid))
                {
                    getCookieCallback(new HttpResult(HttpResult.ResponseStatesEnum.OK, _serverReference.GetDependencyReference().XsfSid, null, null));
                }
                else
                {
                    // Without a SID an anonymous session is opened; the flag is set and the SID
                    // stored through UpdateXsfSid before the callback runs, so the callback
                    // already sees IsAnonimusCookieExist as true.
                    _serverReference.RunAnonymousAuthRequest(success =>
                    {
                        IsAnonimusCookieExist = true;
                        _serverReference.GetDependencyReference().UpdateXsfSid(success.SID);
                        InvokeCallback(getCookieCallback, success.SID, string.Empty, null);
                    }, error =>
                    {
                        InvokeCallback(getCookieCallback, string.Empty, error.Error, null);
                    });
                }
            }
        }

        /// <summary>
        ///     Get profile from XSF
        /// </summary>
        /// <param name="responseCallback">Response callback.</param>
        /// <param name="clientRequestObject">Client request object.</param>
        public void GetProfile(Action<HttpResult> responseCallback, object clientRequestObject)
        {
            // Run request 
            _serverReference.RunUserRequest(success =>
            {
                // Data is forwarded unchecked, so an empty Data arrives as an OK result with an
                // empty response, unlike the methods that turn an empty answer into an error.
                InvokeCallback(responseCallback, success.Data, string.Empty, clientRequestObject);
            }, error =>
            {
                InvokeCallback(responseCallback, string.Empty, error.Error, clientRequestObject);
            });
        }

        /// <summary>
        ///     Clears the invited friend.
        /// </summary>
        /// <param name="userIds">User identifiers.</param>
        /// <param name="responseCallback">Response callback.</param>
        public void ClearInvitedFriend(string[] userIds, Action<HttpResult> responseCallback, Hashtable clientRequestObject)
        {
            // Builds a comma-separated list of quoted ids, adding the comma before every id but
            // the first. Ids are inserted between the quotes as they are. Example: ids 7 and 9
            // give "7","9".
            string userIdsStr = string.Empty;
            for (int i = 0, n = userIds.Length; i < n; i++)
            {
                userIdsStr = string.Format("{0}{1}\"{2}\"", userIdsStr, i != 0 ? "," : string.Empty, userIds[i]);
            }

            // Yields {"clean":["7","9"]}; an empty array gives {"clean":[]}. The braces are passed
            // as format arguments because literal braces inside a format string would need
            // escaping.
            string postParams = string.Format("{0}\"clean\":[{1}]{2}", "{", userIdsStr, "}");

            // Calls the server directly instead of the private RunInviteRequest, so an empty
            // Answer is reported as OK with an empty response rather than as an error.
            _serverReference.RunInviteRequest(new InviteRequestModel(postParams), success =>
            {
                InvokeCallback(responseCallback, success.Answer, string.Empty, clientRequestObject);
            }, error =>
            {
                InvokeCallback(responseCallback, string.Empty, error.Error, clientRequestObject);
            });
        }

        #endregion Main methods

        #region Score method

        /// <summary>
        ///     Gets the leader board.
        /// </summary>
        /// <param name="levelId">Level identifier.</param>
        /// <param name="count">Count.</param>
        /// <param name="friendsOnly">If set to <c>true</c> friends only.</param>
        /// <param name="responseCallback">Response callback.</param>
        /// <param name="clientRequestObject">Client request object.</param>
        public void GetLeaderBoard(string levelId, int count, bool friendsOnly, 
                                   Action<HttpResult> responseCallback, Hashtable clientRequestObject)
        {
            // Example: levelId 5, count 10 and friendsOnly true give {"friends":{"_points_5":
            // 10}}; with friendsOnly false the outer key is "all". The level id becomes part of
            // the inner key, and count is written as a bare number.
            ScoresRequestModel scoreRequestModel = new ScoresRequestModel(
                string.Format("{0}\"{1}\":{0}\"_points_{2}\": {3}{4}{4}", 
                              "{", friendsOnly ? "friends" : "all", levelId, count, "}"));                     

            _serverReference.RunScoresRequest(scoreRequestModel, success =>
            {
                // An empty Answer becomes an error result even though the server call itself
                // succeeded.
                if (!string.IsNullOrEmpty(success.Answer))
                {
                    InvokeCallback(responseCallback, success.Answer, string.Empty, clientRequestObject);
                }
                else
                {
                    InvokeCallback(responseCallback, string.Empty, "OpList string is empty", clientRequestObject);
                }
            }, error =>
            {
                InvokeCallback(responseCallback, string.Empty, error.Error, clientRequestObject);
            });
        }

        /// <summary>
        ///     Update connection token
        /// </summary>
        /// <param name="responseCallback">Response callback</param>
        public void UpdateToken(Action<HttpResult> responseCallback)
        {
            // Run request 
            _serverReference.RunCheckTokenRequest(success =>
            {
                // The token check's answer comes as RawText and is forwarded verbatim; a null
                // client object is passed because this method takes none.
                if (!string.IsNullOrEmpty(success.RawText))
                {
                    InvokeCallback(responseCallback, success.RawText, string.Empty, null);
                }
                else
                {
                    InvokeCallback(responseCallback, string.Empty, "Answer string is empty", null);
                }
            }, error =>
            {
                InvokeCallback(responseCallback, string.Empty, error.Error, null);
            });
        }

        #endregion Score method

        #region User Data Methods


        /// <summary>
        ///     Get user data from Facebook
        /// </summary>
        /// <param name="userId">User identifier.</param>
        /// <param name="responseCallback">Response callback.</param>
        /// <param name="clientRequestObject">Client request object.</param>
        public void GetUserData(string userId, Action<HttpResult> responseCallback, Hashtable clientRequestObject)
        {
            // The Graph API path is the user id followed by a fixed field list and the access
            // token. The token is read from the dependency at call time. Example: id 42 and token
            // T give 42?fields=id,name,...&access_token=T.
            GraphApiRequestModel modelQuery = new GraphApiRequestModel(
                string.Format("{0}?fields=id,name,first_name,age_range,gender,picture.type(square),locale&access_token={1}", userId, 
                              _serverReference.GetDependencyReference().FacebookToken));

            _serverReference.RunGraphApiRequest(modelQuery, success =>
            {
                if (!string.IsNullOrEmpty(success.Response))
                {
                    InvokeCallback(responseCallback, success.Response, string.Empty, clientRequestObject);
                }
                else
                {
                    InvokeCallback(responseCallback, string.Empty, "Answer string is empty", clientRequestObject);
                }
            }, error =>
            {
                InvokeCallback(responseCallback, string.Empty, error.Error, clientRequestObject);
            });
        }
        #endregion User Data Methods

        #region GetUserData 2 methods
        /// <summary>
        /// Gets the user data.
        /// </summary>
        /// <param name="userId">User identifier.</param>
        /// <param name="iconWidth">Icon width.</param>
        /// <param name="iconHeight">Icon height.</param>
        /// <param name="responseCallback">Response callback.</param>
        /// <param name="clientRequestObject">Client request object.</param>
        public void GetUserData(string userId, int iconWidth, int iconHeight,
                                Action<HttpResult> responseCallback, Hashtable clientRequestObject)
        {
            // The picture query asks for the given size with redirect=false and carries no access
            // token in its path. It is built here but sent only after the profile query succeeds.
            GraphApiRequestModel modelPicture = new GraphApiRequestModel(
                string.Format("{0}/picture?width={1}&height={2}&redirect=false", userId, iconWidth, iconHeight));

            // Same profile query as the single-request overload.
            GraphApiRequestModel modelQuery = new GraphApiRequestModel(
                string.Format("{0}?fields=id,name,first_name,age_range,gender,picture.type(square),locale&access_token={1}", userId, 
                              _serverReference.GetDependencyReference().FacebookToken));

            // Send request
            _serverReference.RunGraphApiRequest(modelQuery, nameReqSuccess =>
            {
                if (!string.IsNullOrEmpty(nameReqSuccess.Response))
                {
                    // The profile text is parsed before the second request so the inner lambda can
                    // capture it. The callback later receives it re-serialized through ToString,
                    // not the original string.
                    JSONObject profileJson = JSONObject.Parse(nameReqSuccess.Response);

                    // The two requests run in sequence: the picture request starts only inside the
                    // profile request's success handler, and a failure or empty body from either
                    // ends the chain with an error result.
                    _serverReference.RunGraphApiRequest(modelPicture, pictReqSuccess =>
                    {
                        // The picture response only decides between success and failure; its text
                        // is not part of what the callback receives.
                        if (!string.IsNullOrEmpty(pictReqSuccess.Response))
                        {
                            InvokeCallback(responseCallback, profileJson.ToString(),
                                           string.Empty, clientRequestObject);
                        }
                        else
                        {
                            InvokeCallback(responseCallback, string.Empty,
                                           "Answer string is empty", clientRequestObject);
                        }
                    }, error =>
                    {
                        InvokeCallback(responseCallback, string.Empty, error.Error, clientRequestObject);
                    });
                }
                else
                {
                    InvokeCallback(responseCallback, string.Empty, "Answer string is empty", clientRequestObject);
                }
            }, error =>
            {
                InvokeCallback(responseCallback, string.Empty, error.Error, clientRequestObject);
            });
        }
        #endregion GetUserData 2 methods

        #region Profile value methods

        /// <summary>
        /// Gets the profile value.
        /// </summary>
        /// <param name="list">List.</param>
        /// <param name="responseCallback">Response callback.</param>
        /// <param name="clientRequestObject">Client request object.</param>
        public void GetProfileValue(List<string> list, Action<HttpResult> responseCallback, object clientRequestObject)
        {
            // Builds {"op_list":[...]} with one $get entry per key. Example: keys a and b give
            // {"op_list":[{"key":"a","op":"$get"},{"key":"b","op":"$get"}]}.
            var opListString = "{\"op_list\":[";
            foreach (var profileKey in list)
            {
                // Each pass appends one entry followed by a comma. Keys are placed inside the
                // quotes as they are, and the comma after the last entry is removed below.
                opListString =
                    string.Format("{0}{1}{2}\",\"op\":\"$get\"{3},", opListString, "{\"key\":\"", profileKey, "}");
            }

            // Delete last comma sign from opListString
            opListString = string.Format("{0}{1}", opListString.Remove(opListString.Length - 1), "]}");

            // Sending the body and turning an empty AnswerJson into an error are shared with the
            // other profile methods through RunProfileRequest.
            RunProfileRequest(opListString, responseCallback, clientRequestObject);
        }

        /// <summary>
        /// Adds the profile value to list.
        /// </summary>
        /// <param name="pushTokensKey">Push tokens key.</param>
        /// <param name="responseCallback">Response callback.</param>
        /// <param name="clientRequestObject">Client request object.</param>
        public void AddProfileValueToList(Dictionary<string, object> pushTokensKey,
                                          Action<HttpResult> responseCallback, object clientRequestObject)
        {
            // Values are first turned into JSON literals, so a string arrives quoted and escaped
            // while numbers and booleans arrive bare.
            Dictionary<string, string> profilDictionary = ConvertParamsDictionary(pushTokensKey);

            var opListString = "{\"op_list\":[";
            foreach (KeyValuePair<string, string> keyVal in profilDictionary)
            {
                // Each pair becomes {"key":"k","val":V,"op":"$push"}, where V is the converted
                // literal inserted without further quoting. Example: key tokens with string value
                // abc gives {"key":"tokens","val":"abc","op":"$push"}. Entries follow the
                // dictionary's enumeration order.
                opListString =
                    string.Format("{0}{1}{2}\",\"val\":{3},\"op\":\"$push\"{4},",
                                  opListString, "{\"key\":\"", keyVal.Key, keyVal.Value, "}");
            }

            // Delete last comma sign from opListString
            opListString = string.Format("{0}{1}", opListString.Remove(opListString.Length - 1), "]}");

            RunProfileRequest(opListString, responseCallback, clientRequestObject);
        }

        /// <summary>
        /// Sets the value into  the server XSF profile cache.
        /// </summary>
        /// <param name="profileDataDictionary">Keys-values of parameters</param>
        /// <param name="responseCallback">Response callback.</param>
        /// <param name="clientRequestObject">Client request object.</param>
        public void SetProfileValue(Dictionary<string, object> profileDataDictionary, Action<HttpResult> responseCallback,
                                    object clientRequestObject)
        {
            // Same conversion as AddProfileValueToList; the resulting literals are placed after
            // "val" without further quoting.
            Dictionary<string, string> profilDictionary = ConvertParamsDictionary(profileDataDictionary);

            var opListString = "{\"op_list\":[";

            foreach (string key in profilDictionary.Keys)
            {
                // Each key becomes a $set entry. Example: level=12 and name="x" give
                // {"key":"level","val":12,"op":"$set"} and {"key":"name","val":"x","op":"$set"}.
                opListString =
                    string.Format("{0}{1}{2}\",\"val\":{3},\"op\":\"$set\"{4},", 
                                  opListString, "{\"key\":\"", key, profilDictionary[key], "}");
            }

            // Delete last comma sign from opListString
            opListString = string.Format("{0}{1}", opListString.Remove(opListString.Length - 1), "]}");

            RunProfileRequest(opListString, responseCallback, clientRequestObject);
        }

        #endregion Profile value methods

        #region Invite friend methods

        /// <summary>
        ///     Invite friends request to Facebook.
        /// </summary>
        /// <param name="userIds">User identifiers.</param>
        /// <param name="responseCallback">Response callback.</param>
        /// <param name="clientRequestObject">Client request object.</param>
        public void InviteFriend(string[] userIds, Action<HttpResult> responseCallback, object clientRequestObject)
        {
            var opListString = string.Empty;
            foreach (string userId in userIds)
            {
                // Each id becomes {"uid":"id","actions":{}} with an empty actions object.
                string userIdString = string.Format("{0}\"uid\":\"{1}\",\"actions\":{0}{2}{2}", "{", userId, "}");
                // A comma is added only once something has been collected, so entries are
                // separated without a leading or trailing comma. An empty id array ends as
                // {"invite":[]}.
                opListString = string.Format("{0}{1}{2}", opListString, !string.IsNullOrEmpty(opListString) ? "," : string.Empty, userIdString);
            }

            // Create post params string
            var postParams = string.Format("{0}\"invite\":[{1}]{2}", "{", opListString, "}");

            // Run request
            RunInviteRequest(postParams, responseCallback, clientRequestObject);
        }


        #endregion Invite friend methods

        #region Gift methods

        /// <summary>
        /// Ask the gift.
        /// </summary>
        /// <param name="userIds">User identifiers.</param>
        /// <param name="giftType">Gift type.</param>
        /// <param name="responseCallback">Response callback.</param>
        /// <param name="clientRequestObject">Client request object.</param>
        public void AskGift(string[] userIds, string giftType, Action<HttpResult> responseCallback, Hashtable clientRequestObject)
        {
            // Create post parameters
            string postParams = CreateGiftPostParams(userIds, giftType, "beg");

            // Run request
            RunDoRequest(postParams, responseCallback, clientRequestObject);                             
        }      

        /// <summary>
        /// Ask the gift for invited uninvited users.
        /// </summary>
        /// <param name="userIds">User identifiers.</param>
        /// <param name="giftType">Gift type.</param>
        /// <param name="responseCallback">Response callback.</param>
        /// <param name="clientRequestObject">Client request object.</param>
        public void AskGiftUninvited(string[] userIds, string giftType, Action<HttpResult> responseCallback, Hashtable clientRequestObject)
        {
            // Create post params string
            var actionsParams = string.Empty;
            // Unlike AskGift, this goes through the invite endpoint and puts the gift request
            // inside each user's actions object instead of a begging body.
            foreach (string userId in userIds)
            {
                // Example: user 7 and type t give
                // {"uid":"7","actions":{"ask":[{"type":"t","count":1}]}}; the count is always 1.
                string userIdString =
                    string.Format("{0}\"uid\":\"{1}\",\"actions\":{0}\"ask\":[{0}\"type\":\"{2}\",\"count\":1{3}]{3}{3}", "{",
                                  userId, giftType, "}");
                // Same comma joining as InviteFriend: the separator is added only after the first
                // entry.
                actionsParams = string.Format("{0}{1}{2}", actionsParams, !string.IsNullOrEmpty(actionsParams) ? "," : string.Empty, userIdString);
            }
            // Wraps the entries as {"invite":[...]}, which RunInviteRequest sends as is.
            var postParams = string.Format("{0}\"invite\":[{1}]{2}", "{", actionsParams, "}");

            // Run request
            RunInviteRequest(postParams, responseCallback, clientRequestObject);               
        }      

        /// <summary>
        ///     Ignore the gift request response.
        /// </summary>
        /// <param name="userIds">User identifiers.</param>
        /// <param name="giftType">Gift type.</param>
        /// <param name="responseCallback">Response callback.</param>
        /// <param name="clientRequestObject">Client request object.</param>
        public void IgnoreGiftRequest(string[] userIds, string giftType,
                                      Action<HttpResult> responseCallback, Hashtable clientRequestObject)
        {
            // Create post parameters
            string postParams = CreateGiftPostParams(userIds, giftType, "ignore");

            // Run request
            RunDoRequest(postParams, responseCallback, clientRequestObject);          
        }

        /// <summary>
        /// Checks the gifts.
        /// </summary>
        /// <param name="responseCallback">Response callback.</param>
        /// <param name="clientRequestObject">Client request object.</param>
        public void CheckGifts(Action<HttpResult> responseCallback,
                               Hashtable clientRequestObject)
        {
            // A fixed body with no user ids or gift type; the verbatim string's doubled quotes
            // stand for single quotes, giving {"begging":"check"}.
            var postParams = @"{""begging"":""check""}";

            // Run request
            RunDoRequest(postParams, responseCallback, clientRequestObject);
        }

        /// <summary>
        ///     Accept the gift request response.
        /// </summary>
        /// <param name="userIds">User identifiers.</param>
        /// <param name="typeNames">Type names.</param>
        /// <param name="responseCallback">Response callback.</param>
        /// <param name="clientRequestObject">Client request object.</param>
        public void AcceptGiftRequest(string[] userIds, string[] typeNames,
                                      Action<HttpResult> responseCallback, Hashtable clientRequestObject)
        {
            // Create post parameters
            string postParams = CreateGiftPostParams(userIds, typeNames[0], "donate");

            // Run request
            RunDoRequest(postParams, responseCallback, clientRequestObject);            
        }


        /// <summary>
        ///     Grant the gift to other users.
        /// </summary>
        /// <param name="toUsersIds">Users to identifiers.</param>
        /// <param name="giftType">Gift type.</param>
        /// <param name="responseCallback">Response callback.</param>
        /// <param name="clientRequestObject">Client request object.</param>
        public void GrantGift(string[] toUsersIds, string giftType, Action<HttpResult> responseCallback,
                              Hashtable clientRequestObject)
        {
            // Create post parameters
            string postParams = CreateGiftPostParams(toUsersIds, giftType, "grant");

            // Run request
            RunDoRequest(postParams, responseCallback, clientRequestObject);           
        }

        /// <summary>
        ///     Confirm the gift to other users.
        /// </summary>
        /// <param name="toUsersIds">Users to identifiers.</param>
        /// <param name="giftType">Gift type.</param>
        /// <param name="responseCallback">Response callback.</param>
        /// <param name="clientRequestObject">Client request object.</param>
        public void ConfirmGift(string[] toUsersIds, string giftType, Action<HttpResult> responseCallback,
                                Hashtable clientRequestObject)
        {
            // Create post parameters
            string postParams = CreateGiftPostParams(toUsersIds, giftType, "clear_grants");

            // Run request
            RunDoRequest(postParams, responseCallback, clientRequestObject);
        }

        #endregion Gift methods

        #region Helpers Methods

        /// <summary>
        /// Handles the access token result of the profile initialization.
        /// </summary>
        /// <param name="result">Result.</param>
        private void GetAccessTokenInitCallback(HttpResult result)
        {
            // If the result does not carry the Hashtable built by InitXsfProfile, nothing happens
            // and the init callback is never called.
            Hashtable cliRequestHashtable = result.ClientRequestObject as Hashtable;
            if (cliRequestHashtable != null)
            {
                // Read with as, so a value of another type becomes null, and the failure branch
                // below then skips the call.
                var initCallback = cliRequestHashtable["callback"] as Action<HttpResult>;
                var clientRequestObject = cliRequestHashtable["tag"];
               
                if (result.ResponseState == HttpResult.ResponseStatesEnum.OK)
                {
                    // On success the response is parsed as JSON holding "token" and "uid". Both
                    // are stored in the dependency before the Facebook auth request starts.
                    JSONObject resultObject = JSONObject.Parse(result.ResponseString);

                    _serverReference.GetDependencyReference().UpdateFbToken(resultObject.GetString("token"));
                    _serverReference.GetDependencyReference().UpdateFbId(resultObject.GetString("uid"));

                    ConnetctToFb(initCallback, clientRequestObject);
                }
                else
                {
                    // ClientRequestObject still holds the internal Hashtable; it is swapped for
                    // the caller's own object so the caller gets back what it passed to
                    // InitXsfProfile.
                    result.ClientRequestObject = clientRequestObject;
                    if (initCallback != null)
                    {
                        // The failed result is passed on as received, keeping its state and
                        // exception, without the destroyed-target check of InvokeCallback.
                        initCallback(result);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the XSF session with Facebook credentials and stores the returned SID. On success
        /// it reports the dependency's FacebookId, not the SID, as the response string. On error it
        /// passes the error text to InvokeCallback.
        /// </summary>
        private void ConnetctToFb(Action<HttpResult> initCallback, object clientRequestObject)
        {
            _serverReference.RunFacebookAuthRequest(success =>
            {
                _serverReference.GetDependencyReference().UpdateXsfSid(success.SID);
                InvokeCallback(initCallback, _serverReference.GetDependencyReference().FacebookId, string.Empty, clientRequestObject);
            }, error =>
            {
                InvokeCallback(initCallback, string.Empty, error.Error, clientRequestObject);
            });
        }

        /// <summary>
        /// Runs the invite request.
        /// </summary>
        /// <param name="postParams">Post parameters.</param>
        /// <param name="responseCallback">Response callback.</param>
        /// <param name="clientRequestObject">Client request object.</param>
        private void RunInviteRequest(string postParams, Action<HttpResult> responseCallback,
                                      object clientRequestObject)
        {
            // Shared by InviteFriend and AskGiftUninvited; unlike the direct call in
            // ClearInvitedFriend, an empty Answer becomes the error "Answer string is empty".
            _serverReference.RunInviteRequest(new InviteRequestModel(postParams), success =>
            {
                if (!string.IsNullOrEmpty(success.Answer))
                {
                    InvokeCallback(responseCallback, success.Answer, string.Empty, clientRequestObject);
                }
                else
                {
                    InvokeCallback(responseCallback, string.Empty, "Answer string is empty", clientRequestObject);
                }
            }, error =>
            {
                InvokeCallback(responseCallback, string.Empty, error.Error, clientRequestObject);
            });
        }

        /// <summary>
        /// Runs the do request and invoke appropriate callbacks.
        /// </summary>
        /// <param name="postParams">Post parameters.</param>
        /// <param name="responseCallback">Response callback.</param>
        /// <param name="clientRequestObject">Client request object.</param>
        private void RunDoRequest(string postParams, Action<HttpResult> responseCallback,
                                  object clientRequestObject)
        {
            // Shared by all gift methods except AskGiftUninvited; an empty Answer is reported as
            // the error "Answer string is empty".
            _serverReference.RunDoRequest(new DoRequestModel(postParams), success => 
            {
                if (!string.IsNullOrEmpty(success.Answer))
                {
                    InvokeCallback(responseCallback, success.Answer, string.Empty, clientRequestObject);
                }
                else
                {
                    InvokeCallback(responseCallback, string.Empty, "Answer string is empty", clientRequestObject);
                }           
            }, error => 
            {
                InvokeCallback(responseCallback, string.Empty, error.Error, clientRequestObject);
            });
        }

        /// <summary>
        /// Runs the profile request.
        /// </summary>
        /// <param name="postParams">Post parameters.</param>
        /// <param name="responseCallback">Response callback.</param>
        /// <param name="clientRequestObject">Client request object.</param>
        private void RunProfileRequest(string postParams, Action<HttpResult> responseCallback, object clientRequestObject)
        {
            // Sends the op_list bodies of the three profile value methods and reads AnswerJson; an
            // empty AnswerJson becomes the error "OpList string is empty".
            _serverReference.RunProfileRequest(new ProfileRequestModel(postParams), success =>
            {
                if (!string.IsNullOrEmpty(success.AnswerJson))
                {
                    InvokeCallback(responseCallback, success.AnswerJson, string.Empty, clientRequestObject);
                }
                else
                {
                    InvokeCallback(responseCallback, string.Empty, "OpList string is empty", clientRequestObject);
                }
            }, error =>
            {
                InvokeCallback(responseCallback, string.Empty, error.Error, clientRequestObject);
            });
        }

        /// <summary>
        /// Creates the gift post parameters.
        /// </summary>
        /// <returns>The gift post parameters.</returns>
        /// <param name="userIds">User identifiers.</param>
        /// <param name="giftType">Gift type.</param>
        /// <param name="operationType">Operation type.</param>
        private string CreateGiftPostParams(string[] userIds, string giftType, string operationType)
        {
            // userIds must not be null, since its Length is read first; an empty array gives an
            // empty id list.
            var usersCount = userIds.Length;
            var usersIdString = string.Empty;
            for (int i = 0; i < usersCount; i++)
            {
                // Quoted ids joined with commas, the comma added before every id but the first.
                usersIdString = string.Format("{0}{1}\"{2}\"", usersIdString, i != 0 ? "," : string.Empty, userIds[i]);
            }

            // Builds {"begging":{"type":{"operation":[ids]}}}, so the gift type is a key and the
            // operation a nested key. Example: ids 7 and 9, type t, operation grant give
            // {"begging":{"t":{"grant":["7","9"]}}}.
            var postParams = string.Format("{0}\"begging\":{0}\"{1}\":{0}\"{2}\":[{3}]{4}{4}{4}",
                                            "{", giftType, operationType, usersIdString, "}");

            return postParams;
        }

        /// <summary>
        ///     Converts the params dictionary.
        /// </summary>
        /// <returns>The params dictionary.</returns>
        /// <param name="profileKeysValues">Profile keys values.</param>
        private Dictionary<string, string> ConvertParamsDictionary(Dictionary<string, object> profileKeysValues)
        {
            // Convert Dectionary<string,object> into Dectionary<string,string>
            Dictionary<string, string> profilDictionary = new Dictionary<string, string>();
            // Turns each value into the JSON literal it will have inside the op_list body. The
            // input is a Dictionary, so its keys are unique and Add cannot meet a duplicate.
            foreach (KeyValuePair<string, object> keyVal in profileKeysValues)
            {
                if (keyVal.Value is string)
                {
                    // Backslashes are escaped before quotes; in the other order the backslash
                    // added before each quote would itself be doubled. Example: a"b becomes
                    // "a\"b".
                    profilDictionary.Add(keyVal.Key, string.Format("\"{0}\"", ((string)keyVal.Value).Replace("\\", "\\\\").Replace("\"", "\\\"")));
                }
                else if (keyVal.Value is int)
                {
                    // The type tests match exact boxed types, so a long or double does not take
                    // this branch or the float one and falls through to ToString below.
                    profilDictionary.Add(keyVal.Key, ((int)keyVal.Value).ToString("D"));
                }
                else if (keyVal.Value is float)
                {
                    // "R" with the invariant culture keeps full precision and always uses a dot
                    // decimal, so 1.5f becomes "1.5" on every locale.
                    profilDictionary.Add(keyVal.Key, ((float)keyVal.Value).ToString("R", System.Globalization.CultureInfo.InvariantCulture));
                }
                else if (keyVal.Value is bool)
                {
                    // Produces lowercase true or false, the form JSON uses for booleans.
                    string boolString = !(bool) keyVal.Value ? "false" : "true";
                    profilDictionary.Add(keyVal.Key, boolString.ToLower());
                }
                else if (keyVal.Value is DateTime)
                {
                    // Dates are sent as quoted strings in the form XSFFormater.ToISO8601String
                    // produces.
                    profilDictionary.Add(keyVal.Key, string.Format("\"{0}\"", XSFFormater.ToISO8601String((DateTime) keyVal.Value)));
                }
                else
                {
                    // Any other type is written unquoted from ToString. A null value also lands
                    // here, because every is test fails on null, and the ToString call then
                    // throws.
                    profilDictionary.Add(keyVal.Key, keyVal.Value.ToString());
                }
            }

            return profilDictionary;
        }

        /// <summary>
        ///     Invokes the callback.
        /// </summary>
        /// <param name="responseCallback">Response callback.</param>
        /// <param name="serveResponse">Serve response.</param>
        /// <param name="errorResponse">Error response.</param>
        /// <param name="requestObject">Request object.</param>
        private void InvokeCallback(Action<HttpResult> responseCallback, string serveResponse, string errorResponse, object requestObject)
        {
            // Target.Equals(null) uses Unity's overloaded equality, so callbacks on destroyed
            // UnityEngine.Objects are skipped. A static method has a null Target and is invoked.
            if ((responseCallback != null) && (responseCallback.Target == null || !responseCallback.Target.Equals(null)))
            {
                // Success is decided only by errorResponse being null or empty; serveResponse may
                // be empty in an OK result.
                if (string.IsNullOrEmpty(errorResponse))
                {
                    HttpResult result = new HttpResult(HttpResult.ResponseStatesEnum.OK, serveResponse, null, requestObject);
                    responseCallback(result);
                }
                else
                {
                    // Create exception
                    XSFHttpResultException exception = new XSFHttpResultException(XSFHttpResultException.XSFHttpResultExceptionType.HttpException, errorResponse);
                    // On error the response string is empty, and the message travels in an
                    // XSFHttpResultException of type HttpException.
                    HttpResult result = new HttpResult(HttpResult.ResponseStatesEnum.Error, string.Empty, exception, requestObject);
                    responseCallback(result);
                }
            }
        }

        #endregion Helpers Methods
    }
}
