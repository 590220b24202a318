// Stand-in for Google Play Games' PlayGamesPlatform: a sign-in service that answers not signed in, until a test's own PlayGamesPlatform.TestSignIn call signs a player in; the achievement and leaderboard screens only log that they were asked for.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform _instance;

        private readonly Dictionary<string, Achievement> _achievements = new Dictionary<string, Achievement>();

        private PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            localUser = new PlayGamesLocalUser(this);
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (_instance == null)
                    InitializeInstance(PlayGamesClientConfiguration.DefaultConfiguration);
                return _instance;
            }
        }

        public PlayGamesLocalUser localUser { get; private set; }

        ILocalUser ISocialPlatform.localUser
        {
            get { return localUser; }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Debug.Log("[GPGS stand-in] InitializeInstance");
            _instance = new PlayGamesPlatform(configuration);
        }

        /// <summary>
        /// Makes this platform the one Unity's Social class answers through.
        /// </summary>
        public static PlayGamesPlatform Activate()
        {
            Debug.Log("[GPGS stand-in] Activate");
            Social.Active = Instance;
            return Instance;
        }

        public bool IsAuthenticated()
        {
            return localUser.authenticated;
        }

        /// <summary>
        /// Answers with the achievement's record once the player is signed in and it was reported;
        /// null otherwise.
        /// </summary>
        public Achievement GetAchievement(string achievementId)
        {
            Achievement achievement;
            if (!IsAuthenticated() || string.IsNullOrEmpty(achievementId) || !_achievements.TryGetValue(achievementId, out achievement))
                return null;
            return achievement;
        }

        public void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
        {
            Debug.LogFormat("[GPGS stand-in] IncrementAchievement({0}, {1})", achievementId, steps);
            var done = IsAuthenticated() && !string.IsNullOrEmpty(achievementId);
            if (done)
                GetOrAddAchievement(achievementId).CurrentSteps += steps;
            if (callback != null)
                callback(done);
        }

        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            Debug.LogFormat("[GPGS stand-in] ReportProgress({0}, {1})", achievementId, progress);
            var done = IsAuthenticated() && !string.IsNullOrEmpty(achievementId);
            if (done && progress >= 100.0)
                GetOrAddAchievement(achievementId).IsUnlocked = true;
            if (callback != null)
                callback(done);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.LogFormat("[GPGS stand-in] ReportScore({0}, {1})", board, score);
            if (callback != null)
                callback(IsAuthenticated());
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("[GPGS stand-in] ShowAchievementsUI was asked for");
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("[GPGS stand-in] ShowLeaderboardUI was asked for");
        }

        /// <summary>
        /// Test hook: signs a player in with the given id, so later sign-ins and reports succeed.
        /// </summary>
        public static void TestSignIn(string playerId)
        {
            Instance.localUser.SignedInId = playerId;
        }

        /// <summary>
        /// Test hook: drops the instance, so the next use starts signed out with no achievements.
        /// </summary>
        public static void TestReset()
        {
            _instance = null;
        }

        private Achievement GetOrAddAchievement(string achievementId)
        {
            Achievement achievement;
            if (!_achievements.TryGetValue(achievementId, out achievement))
            {
                achievement = new Achievement { Id = achievementId };
                _achievements.Add(achievementId, achievement);
            }
            return achievement;
        }
    }
}
