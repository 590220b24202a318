/*
 * Wraps XSF gift-request calls. Each public method packs the optional caller callback and tag into
 * a Hashtable, which travels with the request as the client request object and is unpacked in the
 * response handler. Check responses go as the raw response string to the CheckResponeRecived event
 * and then to the callback, with an empty string on failure. All other requests share
 * RequestCallback, which on success also forwards the response string to subscribers and reports
 * true, and on failure logs the exception and reports false.
 */
using System;
using System.Collections;
using Controller;
using UnityEngine;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;

namespace CalveVel.Controller
{
    /// <summary>
    /// Контроллер для работы с запросами протокола XSF (giftBox)
    /// </summary>
    public class RequestsManager : PermanentSingleton<RequestsManager>
    {
        /// <summary>
        /// Обработчик подписки на получение списка входящих запросов
        /// </summary>
        public event Action<string> CheckResponeRecived;

        /// <summary>
        /// Запросить входящие запросы
        /// </summary>
        public void Check(Action<string, object> callback = null, object tagObj = null)
        {
            // Callback and tag ride along with the request and are read back in CheckCallback.
            var clientRequestObject = new Hashtable();
            clientRequestObject.Add("callback", callback);
            clientRequestObject.Add("tag", tagObj);
            XSFProfileManager.Instance.CheckGifts(CheckCallback, clientRequestObject);
        }

        private void CheckCallback(HttpResult httpResult)
        {
            // ClientRequestObject must be the Hashtable built by the caller; otherwise obj is null
            // and the indexer below throws.
            var obj = httpResult.ClientRequestObject as Hashtable;
            var callback = obj["callback"] as Action<string, object>;
            if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK)
            {
                Check(httpResult.ResponseString, callback, obj["tag"]);
            }
            else
            {
                if(callback != null)
                {
                    // On failure the callback still runs, with an empty string and the original
                    // tag.
                    callback(string.Empty, obj["tag"]);
                }
            }
        }

        private void Check(string data, Action<string, object> callback = null, object tagObj = null)
        {
            // The event is raised before the caller's callback.
            if (CheckResponeRecived != null)
            {
                CheckResponeRecived(data);
            }
            
            if(callback != null)
            {
                callback(data, tagObj);
            }
        }

        /// <summary>
        /// Запросить подарок
        /// </summary>
        public void Ask(string typeName, string[] toUsersIds, bool inGame = true, Action<bool, object> callback = null, object tagObj = null)
         {
            var clientRequestObject = new Hashtable();
            clientRequestObject.Add("callback", callback);
            clientRequestObject.Add("tag", tagObj);
            // inGame chooses between AskGift and AskGiftUninvited; both report to RequestCallback.
            if (inGame)
            {
                XSFProfileManager.Instance.AskGift (toUsersIds, typeName, RequestCallback, clientRequestObject);
            }
            else
            {
                XSFProfileManager.Instance.AskGiftUninvited (toUsersIds, typeName, RequestCallback, clientRequestObject);
            }
        }

        /// <summary>
        /// Обработка респонза от сервера
        /// </summary>
        private void RequestCallback(HttpResult httpResult)
        {
            // Same Hashtable unpacking as CheckCallback, with a callback typed Action<bool,
            // object>.
            var obj = httpResult.ClientRequestObject as Hashtable;
            var callback = obj["callback"] as Action<bool, object>;
            if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK)
            {
                // A successful response of any request is passed to CheckResponeRecived
                // subscribers; no callback is passed here because the caller's bool callback
                // follows.
                Check(httpResult.ResponseString, null, null);
                if(callback != null)
                {
                    callback(true, obj["tag"]);
                }
            }
            else
            {
                // On failure the response exception is logged before the callback gets false.
                Debug.LogException(httpResult.ResponseException);
                if(callback != null)
                {
                    callback(false, obj["tag"]);
                }
            }
        }

        /// <summary>
        /// Игнорировать запрос
        /// </summary>
        public void Ignore(string typeName, string[] fromUsersIds, Action<bool, object> callback = null, object tagObj = null)
        {
            var clientRequestObject = new Hashtable();
            clientRequestObject.Add("callback", callback);
            clientRequestObject.Add("tag", tagObj);
            XSFProfileManager.Instance.IgnoreGiftRequest(fromUsersIds, typeName, RequestCallback, clientRequestObject);
        }

        /// <summary>
        /// Принять запрос
        /// </summary>
        public void Accept(string[] typeNames, string[] fromUsersIds, Action<bool, object> callback = null, object tagObj = null)
        {
            var clientRequestObject = new Hashtable();
            clientRequestObject.Add("callback", callback);
            clientRequestObject.Add("tag", tagObj);
            XSFProfileManager.Instance.AcceptGiftRequest(fromUsersIds, typeNames, RequestCallback, clientRequestObject);
        }

	    /// <summary>
	    /// Принять запрос
	    /// </summary>
	    public void AcceptInviteFriends(string[] friendsIds, Action<bool, object> callback = null, object tagObj = null)
	    {
		    // Issues the same ClearInvitedFriend call as Clean, with the ids passed as given.
		    var clientRequestObject = new Hashtable();
		    clientRequestObject.Add("callback", callback);
		    clientRequestObject.Add("tag", tagObj);
		    XSFProfileManager.Instance.ClearInvitedFriend(friendsIds, RequestCallback, clientRequestObject);
	    }
		
        /// <summary>
        /// Дарить запрос
        /// </summary>
        public void Grant(string typeName, string[] toUsersIds, Action<bool, object> callback = null, object tagObj = null)
        {
            var clientRequestObject = new Hashtable();
            clientRequestObject.Add("callback", callback);
            clientRequestObject.Add("tag", tagObj);
            XSFProfileManager.Instance.GrantGift(toUsersIds, typeName, RequestCallback, clientRequestObject);
        }

        /// <summary>
        /// Подтвердить запрос
        /// </summary>
        public void Confirm(string typeName, string[] toUsersIds, Action<bool, object> callback = null, object tagObj = null)
        {
            var clientRequestObject = new Hashtable();
            clientRequestObject.Add("callback", callback);
            clientRequestObject.Add("tag", tagObj);
            XSFProfileManager.Instance.ConfirmGift(toUsersIds, typeName, RequestCallback, clientRequestObject);
        }

        /// <summary>
        /// Очистить запрос
        /// </summary>
        public void Clean(string[] toUsersIds, Action<bool, object> callback = null, object tagObj = null)
        {
            var clientRequestObject = new Hashtable();
            clientRequestObject.Add("callback", callback);
            clientRequestObject.Add("tag", tagObj);
            // The ids go to ClearInvitedFriend; the result reaches the callback through
            // RequestCallback.
            XSFProfileManager.Instance.ClearInvitedFriend(toUsersIds, RequestCallback, clientRequestObject);
        }
    }
}
