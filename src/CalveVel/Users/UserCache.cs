using System;
using System.Collections;
using System.Collections.Generic;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;
using CalveVel.Users.Facebook;

namespace CalveVel.Users
{
    /// <summary>
    /// Сервис предоставляет интерфейс для получения информации о пользователе.
    /// Кеширует полученную инфу.
    /// </summary>
    public class UserCache : PermanentSingleton<UserCache>
    {
        /// <summary>
        /// The cache holds at most one entry per ID, because AddUser replaces any existing one.
        /// </summary>
        private readonly List<UserInfo> _userInfos = new List<UserInfo>();

        /// <summary>
        /// Запрашивает информацию о пользователе.
        /// </summary>
        /// <param name="id">UID пользователя</param>
        /// <param name="type">Тип пользователя</param>
        /// <param name="callback">Callback метод вызывающийся при результате запроса.</param>
        /// <param name="useCache">Использоваь кеширование.</param>
        /// <param name="tagObj">Доп. параметр. Вернется в функцию CallBack.</param>
        public void GetUserInfo(string id, UserType type, Action<UserInfo, object> callback = null, bool useCache = true, object tagObj = null)
        {
            var user = GetUserFromCache(id);
            // With useCache false the cache is skipped, and the fetched result is not stored
            // either.
            if (user != null && useCache != false)
            {
                if (callback != null)
                {
                    callback(user, tagObj);
                }
                return;
            }

            // The callback settings travel with the request and are read back in
            // LoadUserDataCallback.
            var requestObj = new Hashtable();
            requestObj.Add("callback", callback);
            requestObj.Add("user", type);
            requestObj.Add("useCache", useCache);
            requestObj.Add("tag", tagObj);

            XSFProfileManager.Instance.GetUserData(id, LoadUserDataCallback, requestObj);
        }

        /// <summary>
        /// Запрашивает информацию о пользователе. С шириной и высотой иконки.
        /// </summary>
        /// <param name="id">UID пользователя</param>
        /// <param name="iconWidth">Ширина иконки.</param>
        /// <param name="iconHeight">Высота иконки.</param>
        /// <param name="type">Тип пользователя</param>
        /// <param name="callback">Callback метод вызывающийся при результате запроса.</param>
        /// <param name="useCache">Использоваь кеширование.</param>
        /// <param name="tagObj">Доп. параметр. Вернется в функцию CallBack.</param>
        public void GetUserInfo(string id, int iconWidth, int iconHeight, UserType type, Action<UserInfo, object> callback = null, bool useCache = true, object tagObj = null)
        {
            var user = GetUserFromCache(id);
            if (user != null && useCache != false)
            {
                if (callback != null)
                {
                    callback(user, tagObj);
                }
                return;
            }

            var requestObj = new Hashtable();
            requestObj.Add("callback", callback);
            requestObj.Add("user", type);
            requestObj.Add("useCache", useCache);
            requestObj.Add("tag", tagObj);

            XSFProfileManager.Instance.GetUserData(id, iconWidth, iconHeight, LoadUserDataCallback, requestObj);
        }

        private void LoadUserDataCallback(HttpResult httpResult)
        {
            var requestObj = httpResult.ClientRequestObject as Hashtable;
            Action<UserInfo, object> callback = null;
            var userCache = false;
            var userType = UserType.Anonymus;

            if (requestObj != null)
            {
                callback = requestObj["callback"] as Action<UserInfo, object>;
                userCache = (bool)requestObj["useCache"];
                userType = (UserType)requestObj["user"];
            }

            if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK)
            {
                UserInfo uinfo = null;

                // Only Facebook responses are parsed. For other types uinfo stays null, is not
                // cached, and the callback receives null.
                if (userType == UserType.Facebook)
                {
                    uinfo = FBUserInfo.Parse(httpResult.ResponseString);
                }

                if (userCache && uinfo != null)
                {
                    AddUser(uinfo);
                }

                // Skips callbacks whose target has been destroyed, such as Unity objects that
                // compare equal to null.
                if (callback != null && callback.Target != null && !callback.Target.Equals(null))
                {
                    callback(uinfo, requestObj["tag"]);
                }
            }
            else
            {
                // On failure the callback receives null info. If the request object is missing,
                // reading the "tag" entry here throws.
                if (callback != null && callback.Target != null && !callback.Target.Equals(null))
                {
                    callback(null, requestObj["tag"]);
                }
            }

            // The request object is cleared only after the callback, so the tag is still available
            // while it runs.
            if (requestObj != null)
            {
                requestObj.Clear();
            }
        }

        /// <summary>
        /// A clone is stored, so callers cannot change the cached copy.
        /// </summary>
        private void AddUser(UserInfo info)
        {
            var userInfo = GetUserFromCache(info.ID);
            if (userInfo != null)
            {
                _userInfos.Remove(userInfo);
            }
            _userInfos.Add(info.Clone());
        }

        private UserInfo GetUserFromCache(string id)
        {
            return _userInfos.Find(x => x.ID == id);
        }

        public override void Dispose()
        {
            if (_userInfos != null)
            {
                _userInfos.Clear();
            }

            base.Dispose();
        }
    }
}
