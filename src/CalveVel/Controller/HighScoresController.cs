using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;
using CalveVel.Model.HighScores;

namespace CalveVel.Controller
{
    public class HighScoresController
    {
        private static object _lockObj = new object();

        #region Singleton stuff

        private static HighScoresController _instance;

        /// <summary>
        /// Gets the singleton instance.
        /// </summary>
        /// <value>The instance.</value>
        public static HighScoresController Instance
        {
            get
            {
                // The lock makes creating the instance thread-safe, so only one instance is ever
                // made.
                lock (_lockObj)
                {
                    if (_instance == null)
                        _instance = new HighScoresController();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Hide internal contructor.
        /// </summary>
        private HighScoresController()
        {
        }

        #endregion


        #region Methods

        /// <summary>
        /// loads the score table from the server
        /// </summary>
        /// <param name="levelID">The level ID.</param>
        /// <param name="count">The count of records returned.</param>
        /// <param name="callback">The callback to invoke during request processing.</param>
        /// <param name="tagObj">The state object, if any, that will be stored in clientRequestObject field of httpResult and passed to callback function.</param>
        public void LoadTable(string levelID, CalveVel.Users.User user,int count, System.Action<HighScoresTable, object> callback, object tagObj)
        {
            // The caller's callback, tag and user travel through the request as its state object,
            // and GetLeaderBoardCallback reads them back by the same keys.
            var hashTable = new System.Collections.Hashtable
            {
                {"callback", callback},
                {"tag", tagObj},
                {"user", user}
            };

            CalveVel.Helpers.Singleton.PermanentSingleton<XSFProfileManager>.Instance.GetLeaderBoard(levelID, count, true, GetLeaderBoardCallback, hashTable);
        }

        #endregion

        #region Additional Methods

        /// <summary>
        /// Takes server response and convert it to the HightScoreTable.
        /// </summary>
        /// <param name="httpResult">The <b>HttpResult</b> from our request.</param>
        void GetLeaderBoardCallback(CalveVel.Helpers.Http.HttpResult httpResult)
        {
            // This assumes the state object is the Hashtable built in LoadTable; any other object
            // makes clientReq null and the indexing throws.
            var clientReq = httpResult.ClientRequestObject as System.Collections.Hashtable;
            var callback = clientReq["callback"] as System.Action<HighScoresTable, object>;
            var tag = clientReq["tag"];
            var user = clientReq["user"] as CalveVel.Users.User;

            if (httpResult.ResponseState == CalveVel.Helpers.Http.HttpResult.ResponseStatesEnum.OK)
            {
                var hst = HighScoresTable.Create(user,httpResult.ResponseString);
                if (callback != null)
                    callback(hst, tag);
            }
            else
            {
                // On failure the callback still runs, with a null table, so callers must handle
                // null.
                UnityEngine.Debug.LogException(httpResult.ResponseException);
                if (callback != null)
                    callback(null, tag);
            }
        }

        #endregion
    }
}
