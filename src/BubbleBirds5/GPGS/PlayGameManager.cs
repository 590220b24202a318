/*
 * Connects challenge progress to Google Play Games achievements and to a stars leaderboard.
 * Initialize activates the platform, subscribes to three challenge events through GEvents, builds
 * a name-to-value table from the GPGSIds constants, starts sign-in and reads a synchronized flag
 * from ObscuredPrefs. Challenge events flow into OnChallengeCompleteHandler, which picks the
 * relevant condition and then either increments an incremental achievement or unlocks a standard
 * one by reporting full progress. Challenge IDs become achievement IDs through
 * AchievementNameAlias and then the GPGSIds table. The UI calls authenticate first, and Dispose
 * unsubscribes.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Challenges.Logic;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Logger;
using CodeStage.AntiCheat.ObscuredTypes;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using Social = UnityEngine.Social;
using CalveVel.Helpers.Singleton;
using Melteria.Logger.Logic.LogProvider;

namespace BubbleBirds5.GPGS
{
    public class PlayGameManager : IPlayGameManager, IDisposable
    {
        #region fields

        /// <summary>
        /// Reporting 100 percent progress through Social.ReportProgress unlocks a standard
        /// achievement.
        /// </summary>
        private const double FULL_ACHIEVEMENT_PROGRESS = 100F;
        private const string SYNCHRONIZED_KEY = "SynchronizedKey";
        private const string LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";

        private bool _isInitialised;
        /// <summary>
        /// Holds constant name to value pairs from GPGSIds. It stays null until Initialize runs.
        /// </summary>
        private Dictionary<string, string> _gpgsIdsAlias;
        /// <summary>
        /// When this is true, SynchronizeAchievements returns without replaying any challenges.
        /// </summary>
        private bool _wasSynchronized;
        
        #endregion

        #region properties
        private CustomLogProvider _logger;
        #endregion

        #region initialization

        public PlayGameManager()
        {
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
        }
        
        #endregion

        #region API
        
        /// <summary>
        /// Runs once; the flag is set only at the end. The platform must be activated before
        /// sign-in and before any Social calls made by later handlers.
        /// </summary>
        public void Initialize()
        {
            if (_isInitialised)
            {
                return;
            }

            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
            
            PlayGamesPlatform.InitializeInstance(config);
            
            PlayGamesPlatform.Activate();

            Subscribe();

            // This table must exist before any achievement lookup. If it is null, the indexer in
            // GetAchievementsId throws, the exception is caught and an empty ID is returned.
            _gpgsIdsAlias = TypeUtilities.GetAllPublicConsantNameValues<string>(typeof(GPGSIds));
            
            // Sign-in is asynchronous, and this callback only logs the result.
            CheckForAuthenticate(OnAuthenticated);

            ShowIdAlias(_gpgsIdsAlias);

            CheckSynchronize();
            
            _logger.LogFormat(this,"Was Initialized PlayGameManager");

            _isInitialised = true;
        }

        public void Dispose()
        {
            Unsubscribe();
        }

        public void ShowAchievementsUI()
        {
            CheckForAuthenticate(ShowAchievementsUiInner);
        }

        public void ShowLeaderboardUI()
        {
            CheckForAuthenticate(ShowLeaderboardUiInner);
        }
        
        public void SynchronizeAchievements()
        {
            if(_wasSynchronized) return;
            
            var completedChallenges = PermanentSingleton<ChallengesController>.Instance.CurrentEndChallenges;
            // Merges ended and completed challenges and replays each one as an update. Replaying
            // as an update makes the handler prefer CompletedCondition. Incremental achievements
            // are only raised if they are below their target.
            completedChallenges.AddRange(PermanentSingleton<ChallengesController>.Instance.CurrentCompletedChallenges);
            foreach (var challenge in completedChallenges)
            {
                OnChallengeCompleteHandler(challenge, true);
            }
            
            _logger.LogFormat(this, "SynchronizeAchievements - OK, was synchronized: {0} achievemnets", completedChallenges.Count);
        }

        #endregion

        #region private
        
        /// <summary>
        /// Synchronizes achievements before the UI opens, so it shows current progress. Nothing
        /// happens if sign-in failed.
        /// </summary>
        private void ShowAchievementsUiInner(bool status, string message)
        {
            if (!status)
            {
                return;
            }

            SynchronizeAchievements();
            
            Social.ShowAchievementsUI();
        }

        private void ShowLeaderboardUiInner(bool status, string message)
        {
            if (!status)
            {
                return;
            }
            
            Social.ShowLeaderboardUI();
        }

        private void AddScoreToLeaderboard(int score)
        {
            AddScoreToLeaderboard(LEADERBOARD_ID, score);
        }

        private void Subscribe()
        {
            GEvents.AddListener<GE_Challenges.CompleteChallenge>(OnChallengeCompleteHandler);
            GEvents.AddListener<GE_Challenges.ChangeStateChallenges>(OnChallengeStateChangeHandler);            
            GEvents.AddListener<GE_Challenges.GetStars>(OnGetStarsHandler);
        }

        private void Unsubscribe()
        {
            GEvents.RemoveListener<GE_Challenges.CompleteChallenge>(OnChallengeCompleteHandler);
            GEvents.RemoveListener<GE_Challenges.ChangeStateChallenges>(OnChallengeStateChangeHandler);          
            GEvents.RemoveListener<GE_Challenges.GetStars>(OnGetStarsHandler);
            
            _logger.LogFormat(this,"Unsubscribe - OK");
        }
        
        private void SignIn(Action<bool, string> onAuthentificate)
        {
            Social.localUser.Authenticate(onAuthentificate);
        }
        
        private void OnAuthenticated(bool status, string message)
        {
            _logger.LogFormat(this,"OnAuthenticated: {0}, message: {1}, userID:{2}", status, message, Social.localUser.id);
        }

        private void AddScoreToLeaderboard(string leaderboardId, long score)
        {
            Social.ReportScore(score, leaderboardId, (succes) => {});
        }

        private void ShowIdAlias(Dictionary<string, string> ids)
        {
            foreach (var keyItem in ids)
            {
                _logger.LogFormat(this,"ShowIdAlias: Key: {0}, Value: {1}", keyItem.Key, keyItem.Value);
            }
        }
        
        private void OnChallengeCompleteHandler(GE_Challenges.CompleteChallenge data)
        {
            OnChallengeCompleteHandler(data.challenge);
        }

        /// <summary>
        /// State changes are treated as updates, so a challenge's completed condition takes
        /// priority over its active one.
        /// </summary>
        private void OnChallengeStateChangeHandler(GE_Challenges.ChangeStateChallenges data)
        {
            OnChallengeCompleteHandler(data.challenge, true);
        }

        /// <summary>
        /// Condition choice: ActiveCondition first, else CompletedCondition; updates use
        /// CompletedCondition whenever it is set. For example, a challenge with an unfinished
        /// active condition A and a completed condition C returns early on a CompleteChallenge
        /// event, because A is not complete, but unlocks on an update, because C is used.
        /// </summary>
        private void OnChallengeCompleteHandler(Challenge challenge, bool isItUpdate = false)
        {
            var challengeId =  challenge.ID;
            var currentCondition = challenge.ActiveCondition ?? challenge.CompletedCondition;
            if (isItUpdate && challenge.CompletedCondition != null)
            {
                currentCondition = challenge.CompletedCondition;
            }

            if (currentCondition == null || !currentCondition.IsCompleteCondition)
            {
                return;
            }

            // The condition's maxValue serves both as the increment size and as the threshold
            // checked in NeedToIncrement.
            var stepToIncrement = currentCondition.ProgressCondition.maxValue;
            var isIncremental = PermanentSingleton<ChallengesController>.Instance.IsChallengeIncremental(challengeId);
            if (isIncremental)
            {
                // Example: maxValue 10 and CurrentSteps 4 gives 4 < 10, so IncrementAchievement is
                // called with 10. If CurrentSteps is 10, nothing is sent.
                if (NeedToIncrement(challengeId, stepToIncrement))
                {
                    IncrementAchievement(challengeId, stepToIncrement);
                }
            }
            else
            {
                UnlockAchievement(challengeId);
            }
            
            _logger.LogFormat(this, "OnChallengeCompleted: challangeID: {0}, stepToIncrement:{1}, isIncremental: {2}", challengeId, stepToIncrement, isIncremental);
        }

        private void IncrementAchievement(string challengeId, int stepsToIncrement)
        {
            var achievementId = GetAchievementsId(challengeId);
            // The success callback is ignored, so failures are not retried or logged.
            PlayGamesPlatform.Instance.IncrementAchievement(achievementId, stepsToIncrement, (success) => { });
            _logger.LogFormat(this, "IncrementAchievement: challengeId: {2}, achievementId: {0}, stepToIncrement:{1}", achievementId, stepsToIncrement, challengeId);
        }

        private void UnlockAchievement(string challengeId)
        {
            var achievementId = GetAchievementsId(challengeId);
            
            Social.ReportProgress(achievementId, FULL_ACHIEVEMENT_PROGRESS, (success) => { });
            _logger.LogFormat(this, "UnlockAchievement: {0}, achievementId: {1}", challengeId, achievementId);
        }

        private void OnGetStarsHandler(GE_Challenges.GetStars data)
        {
            // Meta-game stars are ignored. Otherwise the score sent is the total star count from
            // LocationDataBase, not the number just earned.
            if (data.IsMetaGame)
            {
                return;
            }
            
            var starsCountScore = Assets.Scripts.CardsScreen.DataBase.LocationDataBase.Instance.TotalStars();
            _logger.LogFormat(this, "OnChangeState: starsCountScore: {0}", starsCountScore);
            AddScoreToLeaderboard(starsCountScore);
        }

        /// <summary>
        /// Two-step lookup. A challenge with no alias returns an empty string. An alias missing
        /// from the GPGSIds table throws KeyNotFoundException, which is logged, and an empty string
        /// is returned.
        /// </summary>
        private string GetAchievementsId(string challangeId)
        {
            var achievementId = string.Empty;
            string gpgsId = string.Empty;
            try
            {
                if (AchievementNameAlias.AchievementsAlias.TryGetValue(challangeId, out gpgsId))
                {
                    achievementId = _gpgsIdsAlias[gpgsId];
                }
            }
            catch (Exception)
            {
                _logger.LogFormat(this, "Error: cannot find any alias Id in GPGSIds, challengeID:{0}", challangeId);
            }

            return achievementId;
        }
        
        private void CheckSynchronize()
        {
            _wasSynchronized = ObscuredPrefs.GetBool(SYNCHRONIZED_KEY);
        }
        
        /// <summary>
        /// An already authenticated user gets the callback at once with status true and an empty
        /// message. Otherwise the callback runs when sign-in finishes.
        /// </summary>
        private void CheckForAuthenticate(Action<bool, string> onAuthentificate)
        {
            if (!Social.localUser.authenticated)
            {
                SignIn(onAuthentificate);
            }
            else onAuthentificate?.Invoke(true, String.Empty);
        }
        
        /// <returns>true - if the current steps of the achievement are less than stepToIncrement</returns>
        private bool NeedToIncrement(string challengeId, int stepToIncrement)
        {
            var achievementId = GetAchievementsId(challengeId);
            // A null result from GetAchievement returns false, so no increment is sent for that
            // achievement.
            var achiev = PlayGamesPlatform.Instance.GetAchievement(achievementId);
            if (achiev == null) return false;
            var res = achiev.CurrentSteps < stepToIncrement;
            _logger.LogFormat(this, "NeedToIncrement:challengeID:{0}, stepToIncrement:{1}, currentStep:{2}", challengeId, stepToIncrement, achiev.CurrentSteps);
            return res;
        }
        #endregion
    } 
}
