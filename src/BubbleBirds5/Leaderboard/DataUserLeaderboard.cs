/*
 * Keeps a per-level cache of leaderboard tables and serves requests that arrive as GetLeaderboard
 * global events or as direct calls. A request that a cached, unexpired table can answer gets its
 * callback at once; others are queued and loaded one at a time, with CurState set to inProcess
 * while a load runs. A load asks the high-score server for a Facebook user with network, and
 * otherwise builds a table from the player's own progress. Short tables are padded with virtual
 * friends, stored, and handed to the waiting callback before the next queued request starts.
 * Connecting to Facebook empties the cache and reloads the last level, and each level change
 * snapshots the player's progress for that level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;
using CalveVel.Helpers.Network;
using CalveVel.Users;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.HighScores;

using BubbleBirds5.Controller;
using BubbleBirds5.GlobalEvents;

namespace BubbleBirds5.Leaderboard
{
    /// <summary>
    /// Leaderboard cache
    /// </summary>
    public sealed class DataUserLeaderboard : CalveVel.Helpers.Singleton.PermanentSingleton<DataUserLeaderboard>
    {
        /// <summary>
        /// The state leaderboard.
        /// </summary>
        public enum StateLeaderboard
        {
            /// <summary>
            /// none means nothing has been loaded since Init, inProcess means a load is running and
            /// MakeNextRequest must wait, and ok means the last load has finished.
            /// </summary>
            none,
            ok,
            inProcess
        }

        /// <summary>
        /// The threshold number for lose.
        /// </summary>
        public const int thresholdNumberForLose = 4;

        /// <summary>
        /// The current state.
        /// </summary>
        private StateLeaderboard _curState = StateLeaderboard.none;
        /// <summary>
        /// The request being served by the running load; LoadTableCallback answers it and then
        /// clears it.
        /// </summary>
        private GE_Leaderboard.GetLeaderboard curRequest = null;

        /// <summary>
        /// The time checked internet.
        /// </summary>
        private float timerCheck = 1.0f;
        /// <summary>
        /// The count user in leader board.
        /// </summary>
        private int _countUserInLeaderBoard = thresholdNumberForLose;

        /// <summary>
        /// The leaderBoards.
        /// </summary>
        private List<DataCashLeaderboard> _leaderBoards = new List<DataCashLeaderboard>();
        /// <summary>
        /// First-in, first-out queue of requests that no cached table could answer; MakeNextRequest
        /// takes them from the front.
        /// </summary>
        private List<GE_Leaderboard.GetLeaderboard> requestLeaderboard = new List<GE_Leaderboard.GetLeaderboard>();

        /// <summary>
        /// Virtual friends.
        /// </summary>
        private VirtualFriends happyTreeFriends = null;

        /// <summary>
        /// A copy of the level progress taken when the level was set, so later play does not change
        /// it; it stays null after ClearAllLeaderboard until the next snapshot.
        /// </summary>
        private CalveVel.Profile.Progress.ILevelProgress myOldLevelProgress;

        /// <summary>
        /// Level id of the most recent refresh; LastLeaderBoard and the reload after a Facebook
        /// connect both use it.
        /// </summary>
        private string lastLevel = string.Empty;

        /// <summary>
        /// The logger.
        /// </summary>
        private Melteria.Logger.Logic.LogProvider.CustomLogProvider _logger;

        #region MonoBehaviour

        public DataUserLeaderboard()
        {
            // Takes the logger from the logger singleton, so that singleton must exist before this
            // object is built.
            this._logger = CalveVel.Helpers.Singleton.PermanentSingleton<Logger.LoggerController>.Instance.Logger;
        }

        #endregion

        #region Properties
        public CalveVel.Profile.Progress.ILevelProgress ProgressOnStartLevel
        {
            get
            {
                return myOldLevelProgress;
            }
        }

        public string IDLastLeaderboard
        {
            get
            {
                return lastLevel;
            }
        }

        public void UpdateMyCurrentProgress(BubbleBirds5.Model.Level.Level curLevel)
        {
            // Called through CurrentLevelChanged (subscribed in Start); a null level or a level
            // with an empty ID only logs an error, and the previous snapshot is kept.
            if (curLevel != null && !String.IsNullOrEmpty(curLevel.ID))
            {
                UpdateMyCurrentProgress(curLevel.ID);
            }
            else
            {
                Debug.LogError("Error nullref set level");
            }
        }

        public void UpdateMyCurrentProgress(string idLevel)
        {
            if (String.IsNullOrEmpty(idLevel))
            {
                Debug.LogError("Null or empty idLevel");
                return;
            }

            // Every link of the chain is checked, because the profile or its progress may not
            // exist yet.
            if ((ProfileController.Instance != null) && (ProfileController.Instance.Current != null) && (ProfileController.Instance.Current.GetProgress() != null))
            {
                CalveVel.Profile.Progress.ILevelProgress myCurLevelProgress = ProfileController.Instance.Current.GetProgress().GetLevelProgress(idLevel);
                if (myCurLevelProgress != null)
                {
                    // Clone keeps the stored snapshot separate from the live progress object that
                    // the game keeps changing.
                    CalveVel.Profile.Progress.ILevelProgress oldProgress = myCurLevelProgress.Clone();
                    if (oldProgress != null)
                    {
                        myOldLevelProgress = oldProgress;
                    }
                    else
                    {
                        Debug.LogError("Error nullref GetLevelProgress: " + idLevel);
                    }
                }
            }
            else
            {
                Debug.LogError("Nullref ProfileController.Instance.Current or Progress");
            }
        }

        /// <summary>
        /// Gets or sets the state of the current.
        /// </summary>
        /// <value>The state of the current.</value>
        public StateLeaderboard CurState
        {
            get { return _curState; }
            set { _curState = value; }
        }

        /// <summary>
        /// Gets the last leader board.
        /// </summary>
        /// <value>The last leader board.</value>
        public DataCashLeaderboard LastLeaderBoard
        {
            get
            {
                // When no cached table exists, a local one is built and also stored in the cache
                // by CreateCacheLeaderboard, under the level it names it by ("Level 1" when none
                // was loaded yet), which becomes the last level so the next read finds that table.
                DataCashLeaderboard _leaderBoard = _leaderBoards.Find(val => val.idLevel == lastLevel);
                if (_leaderBoard == null)
                {
                    _leaderBoard = CreateCacheLeaderboard(GetOnlyMyLocalLeaderBoard(lastLevel), lastLevel);
                    lastLevel = _leaderBoard.idLevel;
                }
                return _leaderBoard;
            }
        }

        /// <summary>
        /// Gets the history leaderboard.
        /// </summary>
        /// <value>The history leaderboard.</value>
        public List<DataCashLeaderboard> HistoryLeaderboard
        {
            get
            {
                return this._leaderBoards;
            }
        }

        #endregion

        private void Awake()
        {
            // This handler is removed again in OnDestroy, so events stop reaching a destroyed
            // instance.
            GEvents.AddListener<GE_Leaderboard.GetLeaderboard>(GetLeaderboard);
            GEvents.AddListener<GE_Common.ConnectToFacebook>(ClearAllLeaderboard);
        }

        private void Start()
        {
            // Start runs after Awake, and this line expects LevelController to exist by then;
            // OnDestroy unsubscribes only when the controller is still there.
            BubbleBirds5.Controller.LevelController.Instance.CurrentLevelChanged += UpdateMyCurrentProgress;
        }

        /// <summary>
        /// Init this instance.
        /// </summary>
        public override void Init()
        {
            base.Init();
            // Creating VirtualFriends starts the load of its friends file; until that file is
            // parsed, the friend lookup finds nothing and CreateCacheLeaderboard falls back to
            // numbered friends.
            this.happyTreeFriends = new VirtualFriends(null);
            this.CurState = StateLeaderboard.none;
        }

        /// <summary>
        /// Updates my score to last leaderboard.
        /// </summary>
        public void UpdateMyScoreToLastLeaderboard(CalveVel.Profile.Progress.ILevelProgress progress)
        {
            // Each read of LastLeaderBoard may build a local table and cache it, so the score goes
            // into that cached table.
            if (LastLeaderBoard != null)
            {
                LastLeaderBoard.UpdateMyScore(progress);
            }
            else
            {
                Debug.LogError("Nullref lastLeaderboard ");
            }
        }

        /// <summary>
        /// Raises the destroy event.
        /// </summary>
        private void OnDestroy()
        {
            GEvents.RemoveListener<GE_Leaderboard.GetLeaderboard>(GetLeaderboard);
            GEvents.RemoveListener<GE_Common.ConnectToFacebook>(ClearAllLeaderboard);
            if (BubbleBirds5.Controller.LevelController.Instance != null)
            {
                BubbleBirds5.Controller.LevelController.Instance.CurrentLevelChanged -= UpdateMyCurrentProgress;
            }
        }

        /// <summary>
        /// Gets the leaderboard.
        /// <param name="data">The leaderboard request.</param>
        /// </summary>
        public void GetLeaderboard(GE_Leaderboard.GetLeaderboard data)
        {
            if ((this.gameObject != null) && (data != null))
            {
                // An empty level id cannot be loaded, so the caller still gets its callback, with
                // null.
                if (String.IsNullOrEmpty(data.idLevel))
                {
                    if (data.onCompleted != null)
                    {
                        data.onCompleted(null);
                    }
                    Debug.LogError("data.idLevel == null");
                    return;
                }

                // ExistLeaderboard also calls the callback when a cached table is found, so
                // nothing is queued in that case.
                if (!ExistLeaderboard(data))
                {
                    // The same request object is queued only once, however many times it arrives
                    // while waiting.
                    if (!requestLeaderboard.Contains(data))
                    {
                        requestLeaderboard.Add(data);
                    }
                    MakeNextRequest();
                }

            }
            else
            {
                Debug.LogError("Data is null");
            }
        }

        public void GetTextureVirtualFreind(string nameIcon, Action<Texture, System.Object> onComplete)
        {
            this.happyTreeFriends.GetIconFriend(nameIcon, onComplete);
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void ClearAllLeaderboard(GE_Common.ConnectToFacebook data)
        {
            // Clearing the snapshot and the cache makes the next reads build tables again for the
            // newly connected account.
            myOldLevelProgress = null;
            _leaderBoards.Clear();
            // The refresh runs as a coroutine, so it starts one frame later instead of inside the
            // event handler.
            StartCoroutine(DelayRefreshLeaderBoard(lastLevel));
        }

        private HighScoresTable GetOnlyMyLocalLeaderBoard(string nameLevel)
        {
            // Builds a table that holds only the current user and their progress on the named
            // level.
            HighScoresTable table = HighScoresTable.Create(ProfileController.Instance.Current.User, ProfileController.Instance.Current.GetProgress().GetLevelProgress(nameLevel));
            return table;
        }

        private IEnumerator DelayRefreshLeaderBoard(string updateIdLevel)
        {
            // Nothing has been refreshed yet, so there is no level to reload.
            if (String.IsNullOrEmpty(updateIdLevel)) yield break;
            yield return null;
            GE_Leaderboard.GetLeaderboard req = new GE_Leaderboard.GetLeaderboard();
            req.idLevel = updateIdLevel;
            req.onCompleted = (dataLB) =>
            {
                if (dataLB != null)
                {
                    // The reloaded table names its level, and the progress snapshot is taken again
                    // for that level.
                    UpdateMyCurrentProgress(dataLB.idLevel);
                }
                else
                {
                    Debug.LogError("Do not update current progress !!!");
                }
            };
            GetLeaderboard(req);
        }

        private void MakeNextRequest()
        {
            // Only one load runs at a time; LoadTableCallback calls this method again when a load
            // ends, which drains the queue one request at a time.
            if (this.CurState != StateLeaderboard.inProcess)
            {
                if (requestLeaderboard.Count > 0)
                {
                    curRequest = requestLeaderboard[0];
                    requestLeaderboard.RemoveAt(0);
                    // A table for this level may have been cached while the request waited; in
                    // that case ExistLeaderboard has already answered it and no load starts.
                    if (!ExistLeaderboard(curRequest))
                    {
                        RefreshLeaderboard(curRequest.idLevel);
                    }
                    else
                    {
                        curRequest = null;
                    }
                }

            }
        }

        private bool ExistLeaderboard(GE_Leaderboard.GetLeaderboard data)
        {
            if (String.IsNullOrEmpty(data.idLevel)) return false;
            // With useExpiredLeaderboard set, timed-out tables can still answer the request;
            // otherwise every timed-out table is dropped from the cache first.
            if (!data.useExpiredLeaderboard)
            {
                for (int i = 0; i < this._leaderBoards.Count; i++)
                {
                    if (this._leaderBoards[i].IsTimeOut)
                    {
                        this._leaderBoards.RemoveAt(i);
                        // RemoveAt shifts the following items down, so the index steps back to
                        // check the item that moved into this slot.
                        i--;
                    }
                }
            }
            var listA = _leaderBoards.Find(val => val.idLevel.Equals(data.idLevel));
            if (listA != null)
            {
                // A callback whose target object compares equal to null (a destroyed Unity object)
                // is not called; a static callback, whose Target is null, is called.
                if ((data.onCompleted != null) && (data.onCompleted.Target == null || !data.onCompleted.Target.Equals(null)))
                {
                    data.onCompleted(listA);
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Refreshs the leaderboard.
        /// <param name="nameLevel">The level to refresh; the current level when empty.</param>
        /// </summary>
        private void RefreshLeaderboard(string nameLevel = null)
        {
            // Setting the state first keeps MakeNextRequest from starting a second load while this
            // one runs.
            this.CurState = StateLeaderboard.inProcess;

            string idLevel = String.Empty;
            if (String.IsNullOrEmpty(nameLevel))
            {
                if (BubbleBirds5.Controller.LevelController.Instance == null)
                {
                    Debug.LogError("Null LevelController");
                    return;
                }
                if (BubbleBirds5.Controller.LevelController.Instance.CurrentLevel == null) return;
                idLevel = BubbleBirds5.Controller.LevelController.Instance.CurrentLevel.ID;
            }
            else
            {
                idLevel = nameLevel;
            }
            _logger.LogFormat(this, "RefreshLeaderboard: {0}", idLevel);
            lastLevel = idLevel;
            // Anonymous users skip the network check and always get a local table.
            if (ProfileController.Instance.Current.User.Type == UserType.Anonymus)
            {
                OnCheckInternetCompleted(false, idLevel);
            }
            else
            {
                // The network check starts one frame later, inside CheckInternetCoroutine.
                StartCoroutine(CheckInternetCoroutine(idLevel));
            }
        }

        private IEnumerator CheckInternetCoroutine(string nameLevel)
        {
            yield return null;
            // The level id goes in as the state object and comes back as dataObj in
            // OnCheckInternetCompleted.
            XSFNetworkManager.Instance.CheckNetworkState(OnCheckInternetCompleted, nameLevel);
        }

        private void OnCheckInternetCompleted(bool isNetworkAwailable, System.Object dataObj)
        {
            string idLevel = dataObj as string;
            // Only a Facebook user with network gets the server table; any other combination
            // builds the table locally.
            var isFacebookAvailable = ProfileController.Instance.Current.User.Type == UserType.Facebook ? isNetworkAwailable : false;
            if (!isFacebookAvailable)
            {
                // The tag carries the level id in the same form as GetLeaderBoardFromServer, so
                // LoadTableCallback reads it the same way on both paths.
                var tagObj = new Hashtable
                {
                    {"IDLevel", idLevel}
                };
                var highScoresTable = HighScoresTable.Create(ProfileController.Instance.Current.User, ProfileController.Instance.Current.GetProgress().GetLevelProgress(idLevel));
                LoadTableCallback(highScoresTable, tagObj);
            }
            else
            {
                GetLeaderBoardFromServer(ProfileController.Instance.Current.User, idLevel);
            }
        }

        private void GetLeaderBoardFromServer(User userData, string levelID)
        {
            var tagObj = new Hashtable
            {
                {"IDLevel", levelID}
            };

            // _countUserInLeaderBoard, 4 unless changed, is passed as the requested size of the
            // table.
            CalveVel.Controller.HighScoresController.Instance.LoadTable(levelID, userData, _countUserInLeaderBoard, LoadTableCallback, tagObj);
        }

        private void LoadTableCallback(HighScoresTable highScoresTable, object o)
        {
            Hashtable hashtable = o as Hashtable;
            // The level id comes from the tag because the table itself is not asked for it.
            string levelID = hashtable["IDLevel"] as string;
            DataCashLeaderboard dtaCash = CreateCacheLeaderboard(highScoresTable, levelID);
            this.CurState = StateLeaderboard.ok;
            // A callback whose target object compares equal to null is skipped, as in
            // ExistLeaderboard.
            if ((curRequest.onCompleted != null) && (curRequest.onCompleted.Target == null || !curRequest.onCompleted.Target.Equals(null)))
            {
                curRequest.onCompleted(dtaCash);
            }
            curRequest = null;
            // Finishing one load starts the next queued request, if there is one.
            MakeNextRequest();

        }

        private DataCashLeaderboard CreateCacheLeaderboard(HighScoresTable highScoresTable, string idLevel)
        {
            // Tables with fewer than 5 users are padded with virtual friends.
            int countFriends = 5;
            // An empty id becomes "Level 1", the same form VirtualFriends gives its levels ("Level
            // " plus the position in its file).
            if (String.IsNullOrEmpty(idLevel)) idLevel = "Level 1";
            if (highScoresTable == null)
            {
                highScoresTable = HighScoresTable.Create(ProfileController.Instance.Current.User, ProfileController.Instance.Current.GetProgress().GetLevelProgress(idLevel));
            }
            if (highScoresTable.CountUsers < countFriends)
            {
                // When the friends file has data for this level, all of its friends are added,
                // even if the table then holds more than 5 users.
                var dataLevelFriends = happyTreeFriends.GetDataLevelFriends(idLevel);
                if (dataLevelFriends != null)
                {
                    var countVirtualFriends = dataLevelFriends.friends.Count;
                    // Fewer than 4 friends for a level only logs an exception; the friends that
                    // exist are still added.
                    if (countVirtualFriends < thresholdNumberForLose)
                    {
                        UnityEngine.Debug.LogException(new Exception("Error virtual friends for level: " + dataLevelFriends.idLevel));
                    }

                    for (int i = 0; i < countVirtualFriends; i++)
                    {
                        var virtFriend = dataLevelFriends.friends[i];
                        var info = new CalveVel.Users.UserInfo(virtFriend.idFriend.ToString(), this.happyTreeFriends.GetNameFriend(virtFriend.idFriend), 0, CalveVel.Users.GenderType.Unknown);
                        info.Picture.SetUserIconInfo(virtFriend.nameIcon, 200, 200);
                        var virtualuser = User.Create(CalveVel.Users.UserType.Virtual, virtFriend.idFriend.ToString(), info);
                        highScoresTable.AddUser(new HighScoreResult(i, virtFriend.score, virtualuser));
                    }
                }
                else
                {
                    // Without file data, the table is filled up to 5 users. For example, a table
                    // with 1 user gets friends 2, 3, 4 and 5, whose scores equal their ids and
                    // whose names come from GetNameFriend of that id.
                    for (int i = highScoresTable.CountUsers + 1; i <= countFriends; i++)
                    {
                        var virtFriend = new DataFriend() { nameIcon = "VirtualFriend_" + i, idFriend = i, score = i };
                        var info = new CalveVel.Users.UserInfo(virtFriend.idFriend.ToString(), this.happyTreeFriends.GetNameFriend(virtFriend.idFriend), 0, CalveVel.Users.GenderType.Unknown);
                        info.Picture.SetUserIconInfo(virtFriend.nameIcon, 200, 200);
                        var virtualuser = CalveVel.Users.User.Create(CalveVel.Users.UserType.Virtual, virtFriend.idFriend.ToString(), info);
                        highScoresTable.AddUser(new HighScoreResult(i, virtFriend.score, virtualuser));
                    }
                }
                // The table is sorted once, after all virtual users are added.
                highScoresTable.Sort();
            }
            var dataCash = new DataCashLeaderboard() { table = highScoresTable, idLevel = idLevel };

            AddHighscoreTable(dataCash);
            return dataCash;
        }

        /// <summary>
        /// Adds the highscore table.
        /// </summary>
        /// <param name="highScoresTable">High scores table.</param>
        private void AddHighscoreTable(DataCashLeaderboard highScoresTable)
        {
            // Only one table is kept per level id; a new table replaces the old one.
            Predicate<DataCashLeaderboard> predicate = val => val.idLevel == highScoresTable.idLevel;
            DataCashLeaderboard _kk = _leaderBoards.Find(predicate);
            if (_kk != null)
            {
                _leaderBoards.Remove(_kk);
            }
            // New tables go to the end, so index 0 holds the oldest one. When an 11th level is
            // added, the table at the front is dropped.
            _leaderBoards.Add(highScoresTable);
            if (_leaderBoards.Count > 10)
            {
                _leaderBoards.RemoveAt(0);
            }
            // Icons are requested for every user of the table each time it is stored.
            CachIconForTable(highScoresTable.table);
        }

        private void CachIconForTable(HighScoresTable highScoresTable)
        {
            foreach (IHighScoreResult item in highScoresTable.GetResults())
            {
                CacheIconUser(item.User);
            }
        }

        private void CacheIconUser(User user)
        {
            // Only Facebook users have their info fetched; other user types, including the virtual
            // friends, are left alone.
            if ((user.Type == UserType.Facebook))
            {
                // User.ID is used when it is set; otherwise the id from the user's info is used.
                string id = string.IsNullOrEmpty(user.ID) ? user.Info.ID : user.ID;
                UserCache.Instance.GetUserInfo(id, 256, 256, user.Type, LoadUserInfoCallback, true, user);
            }
        }

        private void LoadUserInfoCallback(UserInfo userInfo, object tagObj)
        {
            if (userInfo != null)
            {
                User user = tagObj as User;
                // The user object passed as the tag is updated in place, which updates the cached
                // table that holds it.
                user.UpdateInfo(userInfo);
            }
        }
    }
}
