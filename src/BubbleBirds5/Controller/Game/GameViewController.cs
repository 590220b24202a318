/*
 * Runs the in-game screen of a level: it routes board, score and tutorial events to the game
 * view's top bar and counts the power-ups, boosts and move extensions used in the round. When a
 * round ends, ShowResult writes stars, points and attempts into the profile, may unlock the next
 * level, and shows the result view. From the result view the player goes to the load-out popup
 * (retry or next level), to an energy refill, or back to the map. Init must run first, because it
 * creates the power-up tally, takes the boosts from the navigation context and subscribes the
 * handlers. _isLevelCompleted, set by win or lose and cleared when a level is ready, decides
 * whether closing the shop or the load-out popup reopens the load-out or leaves the screen.
 */
using BubbleBirds5.Challenges.UI;
using UnityEngine;
using BubbleBirds5.View.Game;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BubbleBirds5.Controller.PowerUps;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Energy.Logic;
using BubbleBirds5.Game;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Leaderboard;
using BubbleBirds5.Logger;
using BubbleBirds5.Model;
using BubbleBirds5.Model.Boosts;
using BubbleBirds5.Model.Level;
using BubbleBirds5.Model.Map;
using BubbleBirds5.Model.PowerUps;
using BubbleBirds5.Model.Profile;
using BubbleBirds5.MetaGame.Controller;
using BubbleBirds5.Offers.Logic;
using BubbleBirds5.Queue;
using BubbleBirds5.RewardAds.View;
using BubbleBirds5.Settings;
using BubbleBirds5.ServiceLocator;
using BubbleBirds5.View.Facebook;
using BubbleBirds5.View.Helpers;
using BubbleBirds5.View.Menu;
using BubbleBirds5.View.Phrases;
using BubbleBirds5.View.Win;
using Assets.Scripts.CardsScreen.Controller;
using Assets.Scripts.CardsScreen.DataBase;
using Assets.Scripts.CardsScreen.Model;
using Assets.Scripts.Core.Interfaces;
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.QuestSystem.Interfaces;
using Assets.Scripts.TriggerSystems.EventMessage;
using CodeStage.AntiCheat.ObscuredTypes;
using Controller;
using Fabric.Crashlytics;
using static CalveVel.Analitycs.EventConsts;
using CalveVel.Controller;
using CalveVel.Controller.Reward;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.Rewards;
using CalveVel.Profile.Progress;
using CalveVel.View;
using CalveVel.View.Popups;
using Melteria.Logger.Logic.LogProvider;
using ILevelProgress = CalveVel.Profile.Progress.ILevelProgress;
using LevelProgress = CalveVel.Profile.Progress.LevelProgress;

namespace BubbleBirds5.Controller.Game
{
    /// <summary>
    /// Контроллер игрового вида.
    /// Получает необходимую информацию под задачи View.
    /// При необходимости, выполняет изменения, посла действий в вью в связи с игровой логикой.
    /// </summary>
    public partial class GameViewController : Singleton<GameViewController>
    {
        #region Fields

        /// <summary>
        /// Объект со всем UI игры
        /// </summary>
        [SerializeField] private GameObject _gameUIObject;

        /// <summary>
        /// View игры.
        /// </summary>
        [SerializeField] private GameView _gameView;

        /// <summary>
        /// View результата.
        /// </summary>
        [SerializeField]
        private ResultView _resultView;

        /// <summary>
        /// Only exposed through the ChallengesView property; the shown methods do not read it.
        /// </summary>
        [SerializeField] private ChallengesView _challengesView;

        /// <summary>
        /// Popup shown before each round; its Level and LevelProgress are filled by
        /// OpenLoadOutPopup, and its Play button loads that level on the board.
        /// </summary>
        [SerializeField]
        private LoadOutView _loadOutView;
        
        /// <summary>
        /// Asked in ResultViewOnContinueButtonClicked whether a rate dialog must come before moving
        /// to the next level.
        /// </summary>
        [SerializeField]
        private global::Controller.Game.RateUsController _rateUsController;

        /// <summary>
        /// Its parent UIRoot supplies the scale factor that GetTopOffset and GetBottomOffset divide
        /// by.
        /// </summary>
        public Camera Camera;

        /// <summary>
        /// Move extensions bought in this round; incremented by OnExtraMoves, set back to zero
        /// whenever the load-out popup opens, and sent with the level result.
        /// </summary>
        private int _countBuyProlongation;
        /// <summary>
        /// Move extensions gained from ads in this round, counted and reset the same way as the
        /// bought ones.
        /// </summary>
        private int _countAdProlongation;
        /// <summary>
        /// Level the load-out popup shows next; set by ReopenLoadOutPopup and ContinueGame and
        /// reused by ShopClose and ConnectFBCallback so the same level is offered again.
        /// </summary>
        private LevelFileData _curLevelFileData;

        private bool _continue;

        /// <summary>
        /// Use count for each power-up or boost type name in the current game; created in Init, so
        /// AddUsedBoost and GetPowerUpsCount need Init to have run.
        /// </summary>
        private Dictionary<string, int> _usedPowerUps;
        /// <summary>
        /// True from the level's win or lose event until the next LevelReadyAction or GoBack; while
        /// true, closing the shop or the load-out popup treats the round as over.
        /// </summary>
        private bool _isLevelCompleted;
        /// <summary>
        /// Score of the last finished round, kept by ShowResult so CheckFullScreenAd can report it
        /// later.
        /// </summary>
        private int _points;
        /// <summary>
        /// Set once an offer with news starts; from then on NavigationToMapRequired returns true,
        /// so Retry and Continue go to the map.
        /// </summary>
        private bool _offerReceived;

        private bool _isStartExitFromGame;
        /// <summary>
        /// Boosts chosen before the level, taken from the navigation context in Init; null when the
        /// context had none or held another type.
        /// </summary>
        private List<Boost> _boosts;

        /// <summary>
        /// Null when no IGameController is registered; NavigationToMapRequired then ignores quest
        /// events.
        /// </summary>
        private IQuestNotification _questNotification;
        /// <summary>
        /// Created only in bonus game mode, so every call on it checks for null first.
        /// </summary>
        private IGameProgressController _gameProgressController;

        private CustomLogProvider _logger;

        #endregion

        #region Properties

        public bool IsStartExitFromGame
        {
            get { return _isStartExitFromGame; }
            set { _isStartExitFromGame = value; }
        }

        /// <summary>
        /// Assigning a view moves every subscription to the new one: handlers are removed while the
        /// old view is still set, because RemoveHandlers reads View.GameTopView.
        /// </summary>
        public GameView View
        {
            get
            {
                return _gameView;
            }
            set
            {
                // Runs before the field changes so the old view's top bar and the shared managers
                // lose their handlers; without it each assignment would add a second copy of every
                // handler.
                RemoveHandlers();

                _gameView = value;

                SetHandlers();

                // These subscriptions are matched by removals in RemoveHandlers, so repeated
                // assignments keep a single copy of each.
                Singleton<ScoreManager>.Instance.ScoreChanged += ScoreChanged;
                Singleton<ScoreManager>.Instance.AnimalBonusAdded += AnimalBonusAdded;
                Singleton<ScoreManager>.Instance.CageBonusAdded += CageBonusAdded;
                Singleton<GameEventManager>.Instance.WinAnimationStartedAction += InstanceOnWinAnimationStartedAction;
                Singleton<GameEventManager>.Instance.MatchChainProcessStartAction += MatchAnimationStartAction;
                Singleton<PowerUpsController>.Instance.PowerUpUsed += InstanceOnPowerUpUsed;
                Singleton<BoostApplier>.Instance.BoostApplied += InstanceOnBoostApplied;
                Singleton<RefillEnergyController>.Instance.RefillEnergyCallback += ReopenLoadOutPopup;
            }
        }

        public ChallengesView ChallengesView
        {
            get
            {
                return _challengesView;
            }
            set
            {
                _challengesView = value;
            }
        }

        /// <summary>
        /// NGUI's pixelSizeAdjustment of the UIRoot above the camera; GetTopOffset and
        /// GetBottomOffset divide by it, so an offset of 120 with an adjustment of 2 comes out as
        /// 60.
        /// </summary>
        private float GetKoefToRealPixel
        {
            get
            {
                return Camera.GetComponentInParent<UIRoot>().pixelSizeAdjustment;
            }
        }

        /// <summary>
        /// Результат игры.
        /// </summary>
        private ResultView ResultView
        {
            get { return _resultView; }
            // Same pattern as View: the old result view loses its button handlers before the new
            // one gets them through SetResultView.
            set
            {
                RemoveResultHandlers();

                _resultView = value;

                SetResultView();
            }
        }

        /// <summary>
        /// Returns a fresh empty list when no boosts were passed in, so callers can loop over it
        /// without a null check; adding to that list is not kept.
        /// </summary>
        private List<Boost> Boosts
        {
            get
            {
                if (_boosts == null) return new List<Boost>();
                return _boosts;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Converts the goal marker's world position to screen coordinates through NGUI's main UI
        /// camera.
        /// </summary>
        public Vector3 GetGoalCenter()
        {
            return UICamera.mainCamera.WorldToScreenPoint(View.GameTopView.GoalCenter);
        }

        /// <summary>
        /// Both offsets come from the view and are scaled by GetKoefToRealPixel before they are
        /// returned.
        /// </summary>
        public float GetTopOffset()
        {
            return View.GetTopOffset() / GetKoefToRealPixel;
        }

        public float GetBottomOffset()
        {
            return View.GetBottomOffset() / GetKoefToRealPixel;
        }

        /// <summary>
        /// Passes the profile's current count of that power-up as the stock figure logged with the
        /// use.
        /// </summary>
        public void AddUsedPowerUps(PowerUpType type)
        {
            AddUsedBoost(type.ToString(), PermanentSingleton<ProfileController>.Instance.Current.PowerUps.GetPowerUpCount(type), "PowerUp");
        }

        public void AddUsedBoost(GameBoostType type)
        {
            AddUsedBoost(type.ToString(), PermanentSingleton<ProfileController>.Instance.Current.Boosts.GetBoostCount(type), "Boost");
        }

        /// <summary>
        /// Adds up the use counts of all types; for example, one type used twice and another once
        /// gives 3. Requires Init to have created the dictionary.
        /// </summary>
        public int GetPowerUpsCount()
        {
            var total = 0;
            foreach(var pair in _usedPowerUps)
            {
                total += pair.Value;
            }

            return total;
        }

        /// <summary>
        ///     Return objects needed to complete level
        /// </summary>
        public int GetObjectivesLeft()
        {
            // In Rotate levels the goal is counted on the board: one less than the number of birds
            // still on the board is returned.
            if (PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Rotate)
            {
                return Singleton<GameBoardManager>.Instance.GetBirdsCounter() - 1;
            }
            
            // For score goals the number of elements collected so far is returned; otherwise it is
            // the remainder, so a goal of 20 with 12 collected gives 8.
            if (PermanentSingleton<LevelController>.Instance.CurrentLevel.Goal == LevelGoal.MaximumScore)
                return _gameView.GameTopView.CurrentElements;
            else
                return _gameView.GameTopView.CurrentLevel.GoalElementsCount - _gameView.GameTopView.CurrentElements;
        }

        /// <summary>
        ///     Check if balls have been added this game
        /// </summary>
        public bool IsMovesBought()
        {
           return Singleton<ExtraBirdsController>.Instance.BuyExtraBalls;
        }

        /// <summary>
        /// Reloads the current level's data, requests its leaderboard and opens the load-out popup
        /// for it; it is also the callback run after an energy refill.
        /// </summary>
        public void ReopenLoadOutPopup()
        {
            _curLevelFileData = PermanentSingleton<LevelController>.Instance.Container.GetLevel(PermanentSingleton<LevelController>.Instance.CurrentLevel.ID).Value;
            GE_Leaderboard.GetLeaderboard leaderboardData = new GE_Leaderboard.GetLeaderboard();
            leaderboardData.idLevel = PermanentSingleton<LevelController>.Instance.CurrentLevel.ID;
            GEvents.Report(leaderboardData, null);
            OpenLoadOutPopup(_curLevelFileData);
        }

        /// <summary>
        /// Adds one attempt to the progress of the last level of the location, pushes that progress
        /// to the leaderboard, then stores it back in the profile.
        /// </summary>
        public void OnExitOrRestartLevel()
        {
            var lastLocationLevelProgress = PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLastLocationLevelProgress();
            lastLocationLevelProgress.Attemps++;
            PermanentSingleton<DataUserLeaderboard>.Instance.UpdateMyScoreToLastLeaderboard(lastLocationLevelProgress);
            PermanentSingleton<ProfileController>.Instance.Current.GetProgress().AddLevelProgress(lastLocationLevelProgress);
        }
        
        /// <summary>
        /// Order matters here: the pause button and power-ups are disabled before handlers go on,
        /// and the boosts are removed from the navigation context after they are read, so a later
        /// game does not pick them up again.
        /// </summary>
        public override void Init()
        {
            base.Init();
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
            // The whole game UI is switched on before any view is touched below.
            _gameUIObject.SetActive(true);
            _usedPowerUps = new Dictionary<string, int>();
            // Uses View.GameTopView, so the serialized game view must already be assigned.
            DisablePauseButton();
            Singleton<PowerUpsController>.Instance.DisablePowerUps();
            _boosts = PermanentSingleton<NavigationManager>.Instance.GetContextValue("boosts") as List<Boost>;
            PermanentSingleton<NavigationManager>.Instance.RemoveContextValue("boosts");
            SetHandlers();

            SetResultView();

            
            // Level data and score subscriptions are set up one frame later in Initialize.
            StartCoroutine(Initialize());

            // Use of power-ups and boosts feeds the per-game tally; a finished energy refill
            // reopens the load-out popup.
            Singleton<PowerUpsController>.Instance.PowerUpUsed += InstanceOnPowerUpUsed;
            Singleton<BoostApplier>.Instance.BoostApplied += InstanceOnBoostApplied;
            Singleton<RefillEnergyController>.Instance.RefillEnergyCallback += ReopenLoadOutPopup;

            SetLoadOutViewHandlers();

            _rateUsController.Init();

            // The quest notification is optional; without a registered game controller it stays
            // null.
            IGameController gameController = ServiceLocator.ServiceLocator.Resolve<IGameController>();
            if (gameController != null)
            {
                _questNotification = gameController.QuestNotification;
            }

            // A round of the bonus location reports its start and end to the location.
            if (GameplaySettings.Game.GameMode == GameMode.bonuse)
            {
                _gameProgressController = new BonuseGameProgressController(PermanentSingleton<BonusLocation.Logic.BonusLocationController>.Instance);
                _gameProgressController.Init(PermanentSingleton<ProfileController>.Instance.Current, _questNotification, _gameView);
            }
                        
            // Requests the leaderboard of the level being started.
            GE_Leaderboard.GetLeaderboard leaderboardData = new GE_Leaderboard.GetLeaderboard();
            leaderboardData.idLevel = PermanentSingleton<LevelController>.Instance.CurrentLevel.ID;
            GEvents.Report(leaderboardData, null);
        }

        /// <summary>
        /// Показать результат игры, в случае провала возможность играть дальше.
        /// </summary>
        /// <param name="success">Успех/провал.</param>
        /// <param name="points">Количество очков.</param>
        public void ShowResult(bool success, int points)
        {
            // Stored for CheckFullScreenAd, which runs later from ShowResultView.
            _points = points;
            // Moves and bird counts are read now, before the result window's hide callback runs,
            // so the analytics record reflects the board at the moment the round ended.
            var startLevelMoves = PermanentSingleton<LevelController>.Instance.CurrentLevel.BallsCount;
            var bonuseMoves = Singleton<ShotCounter>.Instance.BonusMovesCount;
            
            var movesLeft = Singleton<ShotCounter>.Instance.GetShotsLeft();


            // Star count for this score, from GetStars.
            var stars = GetStars(PermanentSingleton<LevelController>.Instance.CurrentLevel, points);

            var gameFieldBirdsCountStart = PermanentSingleton<LevelController>.Instance.CurrentLevel.Board.GetElements(true).Count();
            var gameFieldBirdsCountRemaining = Singleton<GameBoardManager>.Instance.GetBirdsCounter();

            var currentLevel = PermanentSingleton<LevelController>.Instance.CurrentLevel;
            bool hard = false;
            ILevelProgress nextLevelProgress = null;
            _logger.LogFormat(this, "ShowResult success: {0}", success);
            // The level number is parsed from the ID starting at index 6, so "Level 12" gives 12.
            // Only failures on a level beyond the last stored level of the location raise the
            // stored fail total.
            if (!success && int.Parse(currentLevel.ID.Substring(6)) > PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber)
            {
                ObscuredPrefs.SetInt("total_fails", ObscuredPrefs.GetInt("total_fails", 0) + 1);
            }
            
            if (success)
            {
                // Gold and energy are read before the one-energy win reward is applied, and those
                // pre-reward values are logged with the income event.
                var currentAnalyticsEnergy = PermanentSingleton<EnergyController>.Instance.AnalyticsEnergy ;
                var currentAnalyticsGold = PermanentSingleton<ProfileController>.Instance.Current.Currency.GetCurrency("goldCoins").Value;
                var reward = new EnergyReward(1);
                RewardController.Instance.ApplyReward(RewardApplier.Default, reward);
                Analytics.AnalyticEventLogger.LogCurrencyBalanceEvent( 
                    CurrencyBalanceEvent.CurrencyType.energy, 
                    CurrencyBalanceEvent.BalanceType.income, 
                    CurrencyBalanceEvent.SourceType.level_complete,
                    (int)currentAnalyticsGold, currentAnalyticsEnergy
                );
            }

            // Without stored progress for this level, the profile, map and star updates below are
            // skipped, hard stays false and the old star count stays -1.
            var levelProgress = PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLevelProgress(currentLevel.ID);

            int oldStars = -1;
            if (levelProgress != null)
            {
                oldStars = levelProgress.Stars;
                // A win counts as hard when the level sets a positive HardAttempts and the stored
                // attempts have reached it; for example, HardAttempts 3 with 4 attempts gives
                // true.
                hard = success && PermanentSingleton<LevelController>.Instance.CurrentLevel.HardAttempts > 0 && PermanentSingleton<LevelController>.Instance.CurrentLevel.HardAttempts <= levelProgress.Attemps;

                // A loss keeps the stored stars and points; a win's are merged into the stored
                // progress for this level, which keeps the better stars and the better points.
                nextLevelProgress = success ? LevelProgress.Create(currentLevel.ID, stars, points) : levelProgress;
                // A win keeps the stored attempt count. On a loss, nextLevelProgress is the stored
                // object itself, so adding one changes the stored progress directly.
                nextLevelProgress.Attemps = levelProgress.Attemps;

                if (!success) 
                    nextLevelProgress.Attemps = levelProgress.Attemps + 1;

                PermanentSingleton<DataUserLeaderboard>.Instance.UpdateMyScoreToLastLeaderboard(nextLevelProgress);
                PermanentSingleton<ProfileController>.Instance.Current.GetProgress().AddLevelProgress(nextLevelProgress);
                // The map element is updated separately from the level progress: its stars and
                // points are replaced on a win rather than merged, and its attempts grow by one on
                // every result.
                var levelElementProgress = PermanentSingleton<ProfileController>.Instance.Current.GetMapProgress().GetProgress(currentLevel.ID) as LevelElementProgress;
                if (levelElementProgress != null)
                {
                    // The level reverts to Opened only on a loss before any star was earned;
                    // otherwise it is Finished.
                    levelElementProgress.State = (!success && levelElementProgress.Stars <= 0) ? MapElementProgressState.Opened : MapElementProgressState.Finished;
                    levelElementProgress.Stars = success ? stars : levelElementProgress.Stars;
                    levelElementProgress.Points = success ? points : levelElementProgress.Points;
                    levelElementProgress.Attempts = levelElementProgress.Attempts + 1;
                }
                
                // Only a win that beats the old stars reports new stars; going from 1 to 3 reports
                // a delta of 2, while a loss or a worse win reports nothing.
                int deltaStars = success ? stars - oldStars : 0;
                
                if (deltaStars > 0)
                {
                    // Getting the first stars on a level asks the map to animate the move to the
                    // next level.
                    if (oldStars == 0)
                    {
                        PermanentSingleton<NavigationManager>.Instance.AddContextValue("NeenAnimMoveNextLevel", true);
                    }

                    GE_Challenges.GetStars data = new GE_Challenges.GetStars();
                    data.NumberDeltaStars = deltaStars;
                    data.NumberOnLevel = stars;
                    data.IsMetaGame = PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive;
                    GEvents.Report( data, null );
                }
            }

            // On a win the next level may be unlocked; the out value replaces the progress object
            // used above, which has already been stored.
            if (success)
            {
                PrepareNextLevelData(currentLevel.LevelNumber, out nextLevelProgress);
            }

            // The end-of-round event goes out before the win window starts hiding.
            GE_Game.EndRoundGame endRound = new GE_Game.EndRoundGame();
            endRound.isWin = success;
            endRound.type = PermanentSingleton< LevelController>.Instance.CurrentLevel.Goal;
            GEvents.Report( endRound, null );

            // The result record and the result view wait until the win window has finished hiding;
            // power-up count, bought moves and objectives left are read only then.
            Singleton<UIController>.Instance.Get<WinGameWindow>().Hide(() =>
            {
                // Result reads "passed" on a win; a loss with no moves left is "failed", and a
                // loss with moves remaining is "not finished".
                var levelResult = new Analytics.DataProvider.LevelResultData
                                    {
                                        LevelNumber = currentLevel.LevelNumber,
                                        GoalElementsCount = currentLevel.GoalElementsCount,
                                        Goal = currentLevel.Goal.ToString(),
                                        Stars = stars,
                                        Success = success,
                                        MovesLeft = movesLeft,
                                        GameFieldBirdsCountStart = gameFieldBirdsCountStart,
                                        MovesLevelStart = startLevelMoves,
                                        GameFieldBirdsCountRemaining = gameFieldBirdsCountRemaining,
                                        MovesAdd = bonuseMoves,
                                        PowerUpsCount = GetPowerUpsCount(),
                                        ExtraMovesBought = IsMovesBought(),
                                        ObjectsLeft = GetObjectivesLeft(),
                                        Score = points,
                                        Result = !success 
                                                    ? (movesLeft <= 0 
                                                            ? "failed"
                                                            : "not finished")
                                                        : "passed",
                                        CountBuyProlongation = _countBuyProlongation,
                                        CountAdProlongation = _countAdProlongation,
                                        LostEnergy = 0,
                                        AverageAimTime = Singleton<GameSight>.Instance.GetAverageAimTime(),
                                        AverageGoodShotDistance = Singleton<GameSight>.Instance.GetAverageGoodDistance(),
                                        AverageBadShotDistance = Singleton<GameSight>.Instance.GetAverageBadDistance(),
                                        RicochetShotsCount = Singleton<GameSight>.Instance.GetRicochetShotsCount()
                                    };
                // In bonus mode the bonus location is told the round's result before the result
                // view opens.
                if (_gameProgressController != null)
                    _gameProgressController.OnEndRound(levelResult);
                ShowResultView(levelResult, hard);
            });
        }

        public void TestQuit()
        {
            GoBack();
        }

        public void TestRestart()
        {
            ResultViewOnRetryButtonClicked();

        }

        /// <summary>
        /// Unsubscribes the key, game, result-view-independent and load-out handlers, and tears
        /// down the bonus progress controller if one was made.
        /// </summary>
        public override void Dispose()
        {
            RemoveKeyListener();
            RemoveHandlers();
            RemoveLoadOutViewHandlers();
            if (_gameProgressController != null)
                _gameProgressController.Destroy();
            base.Dispose();
        }

/// <summary>
	    /// Подготавливаем данные о следующем уровне
	    /// </summary>
	    private void PrepareNextLevelData(int currentLevelNumber, out ILevelProgress newLevelProgress)
	    {
	        // Stays null unless the next level is unlocked below.
	        newLevelProgress = null;

	        var nextLevelFileData = PermanentSingleton<LevelController>.Instance.Container.GetNextFileData(currentLevelNumber);
	        var levelFileData = PermanentSingleton<LevelController>.Instance.Container.GetLevelFileData(currentLevelNumber);
	        
	        // Completing the last level of a location may queue the new-location or end-game
	        // animation on the map.
	        if (IsEndLocation(currentLevelNumber))
	        {
	            CheckLocationPassedAnimation(currentLevelNumber);
	        }

	        // Tells the map which level was just played.
	        if (levelFileData != null)
	        {
	            PermanentSingleton<NavigationManager>.Instance.AddContextValue("LevelProgressID", levelFileData.LevelID);
	        }

	        // With no next level, nothing is unlocked.
	        if (nextLevelFileData != null)
	        {
	            var lastMapProgress = PermanentSingleton<ProfileController>.Instance.Current.GetMapProgress().GetProgress(PermanentSingleton<ProfileController>.Instance.Current.GetMapProgress().Last.MapElementID);
	            var nextLevelMapProgress = PermanentSingleton<ProfileController>.Instance.Current.GetMapProgress().GetProgress(nextLevelFileData.LevelID);

	            // Unlocks only past the player's furthest map element and only once: with the last
	            // element at level 7, completing level 7 adds level 8, while replaying level 3
	            // adds nothing because 4 is not past 7.
	            if (nextLevelFileData.GetLevelNumber() > lastMapProgress.GetLevelNumber() && nextLevelMapProgress == null)
	            {
	                // The new level gets a map entry, an empty level progress with 0 stars and 0
	                // points, and a progress-change message for other listeners.
	                var levelMapProgress = new LevelElementProgress(nextLevelFileData.LevelID, 0, 0, 1);
	                PermanentSingleton<ProfileController>.Instance.Current.GetMapProgress().AddMapElement(levelMapProgress);
	                newLevelProgress = LevelProgress.Create(nextLevelFileData.LevelID, 0, 0);
	                PermanentSingleton<ProfileController>.Instance.Current.GetProgress().AddLevelProgress(newLevelProgress);
	                ((IEventNotificationPoster)EventNotificationSystem.Global).Post(this, new LevelProgressChangeMessage(newLevelProgress.LevelNumber, newLevelProgress.LevelID, newLevelProgress.Stars, newLevelProgress.Points));
	            }
	        }
	    }

        #endregion

        /// <summary>
        /// The offer and extra-move listeners and the key handler follow the component's enabled
        /// state, and OnDisable removes them in the same set.
        /// </summary>
        private void OnEnable()
        {
            GEvents.AddListener<GE_Offer.OfferChangeState>(OnChangeStateOffer);
            GEvents.AddListener<GE_Game.ExtraMoves>(OnExtraMoves);
            SetKeyListener();
        }

        private void OnDisable()
        {
            GEvents.RemoveListener<GE_Offer.OfferChangeState>(OnChangeStateOffer);
            GEvents.RemoveListener<GE_Game.ExtraMoves>(OnExtraMoves);
            RemoveKeyListener();
        }
        
        /// <summary>
        /// The load-out view is optional; without it no load-out buttons are wired.
        /// </summary>
        private void SetLoadOutViewHandlers()
        {
            if (_loadOutView != null)
            {
                _loadOutView.PlayButtonClicked += _loadOutViewOnPlayButtonClicked;
                _loadOutView.ConnectFBButtonClicked += FBControlOnConnectFBButtonClicked;
                _loadOutView.CloseButtonClicked += LoadOutViewOnCloseButtonClicked;
            }
        }

        private void RemoveLoadOutViewHandlers()
        {
            if (_loadOutView != null)
            {
                _loadOutView.PlayButtonClicked -= _loadOutViewOnPlayButtonClicked;
                _loadOutView.ConnectFBButtonClicked -= FBControlOnConnectFBButtonClicked;
            }
        }

        /// <summary>
        /// Loads the level chosen in the load-out, passing whether the previous round ended, then
        /// clears the result view and hides the popup at once.
        /// </summary>
        private void _loadOutViewOnPlayButtonClicked()
        {
            Singleton<GameBoardManager>.Instance.LoadLevel(_loadOutView.Level, _isLevelCompleted);
            ResultView.ResetResultView();
            _loadOutView.HideImmediately();
        }

        /// <summary>
        /// Вешаем обработчики.
        /// </summary>
        private void SetHandlers()
        {
            // The -= then += pairs keep a single subscription even though SetHandlers runs again
            // on every View assignment.
            this.View.GameTopView.SettingsButtonClicked -= GameTopViewOnSettingsButtonClicked;
            this.View.GameTopView.SettingsButtonClicked += GameTopViewOnSettingsButtonClicked;

            //Рестар игры
            Singleton<GameEventManager>.Instance.LevelRestartInitAction += DisablePauseButton;
            // A restart disables both the pause button and power-ups until the level is ready
            // again.
            Singleton<GameEventManager>.Instance.LevelRestartInitAction += Singleton<PowerUpsController>.Instance.DisablePowerUps;

            //Забег
            Singleton<GameEventManager>.Instance.LevelRestartInitAction -= OnRestartGame;
            Singleton<GameEventManager>.Instance.LevelRestartInitAction += OnRestartGame;
            Singleton<GameEventManager>.Instance.LevelCompleteAction -= OnCompleteLevel;
            Singleton<GameEventManager>.Instance.LevelCompleteAction += OnCompleteLevel;


            // When the level is ready, the pause button is enabled and the launch handlers are
            // attached.
            Singleton<GameEventManager>.Instance.LevelReadyAction += EnablePauseButton;
            Singleton<GameEventManager>.Instance.LevelReadyAction += SetBirdLaunchHandlers;

            Singleton<ShopViewController>.Instance.ShopUI.CloseClicked += ShopClose;
            Singleton<FBFriendsDialog>.Instance.ViewClose += FBDialogClose;
            Singleton<RefillEnergyController>.Instance.RefillEnergyView.CloseButtonClicked += RefillEnergyClose;

            // Both winning and losing mark the round as completed; the next LevelReadyAction
            // clears the mark.
            Singleton<GameEventManager>.Instance.LevelWinAction -= SetLevelCompleteFlag;
            Singleton<GameEventManager>.Instance.LevelWinAction += SetLevelCompleteFlag;
            Singleton<GameEventManager>.Instance.LevelLoseAction -= SetLevelCompleteFlag;
            Singleton<GameEventManager>.Instance.LevelLoseAction += SetLevelCompleteFlag;

            Singleton<GameEventManager>.Instance.LevelReadyAction -= ResetLevelCompleteFlag;
            Singleton<GameEventManager>.Instance.LevelReadyAction += ResetLevelCompleteFlag;
        }

        /// <summary>
        /// Escape presses reach InstanceOnKeyUp through the UI event manager.
        /// </summary>
        private void SetKeyListener()
        {
            PermanentSingleton<UIEventManager>.Instance.AddAction(UIEventManager.ActionId.KeyUp, InstanceOnKeyUp);
        }

        private void RemoveKeyListener()
        {
            // Skipped when the UI event manager no longer exists.
            if (PermanentSingleton<UIEventManager>.Exist)
                PermanentSingleton<UIEventManager>.Instance.RemoveAction(UIEventManager.ActionId.KeyUp, InstanceOnKeyUp);
        }

        private void InstanceOnKeyUp(KeyCode keyCode)
        {
            // Escape is the device back key.
            if (keyCode == KeyCode.Escape)
            {
                OnBackButtonClicked();
            }
        }

        /// <summary>
        /// Обработчик нажатия кнопки перезапуска игры.
        /// </summary>
        private void OnRestartGame()
        {
            // Restarting clears the exit flag and restores the key handler that OnCompleteLevel
            // removed when the level ended; removing first keeps one registration.
            IsStartExitFromGame = false;
            RemoveKeyListener();
            SetKeyListener();
        }

        /// <summary>
        /// After the level ends, the back key no longer opens the quit flow.
        /// </summary>
        private void OnCompleteLevel()
        {
            RemoveKeyListener();
        }

        /// <summary>
        /// Acts only when ShotCounter's counter is 0. If the round has ended, a player with energy
        /// gets the load-out popup again and one without gets the refill flow; if not, the extra
        /// birds offer is shown again.
        /// </summary>
        private void ShopClose()
        {
            if (Singleton<ShotCounter>.Instance.GetCounter() == 0)
            {
                if (_isLevelCompleted)
                {
                    if (PermanentSingleton<EnergyController>.Instance.Energy > 0)
                    {
                        // Reuses the level already chosen for the load-out; without one, the
                        // current level is reloaded.
                        if (_curLevelFileData != null)
                        {
                            OpenLoadOutPopup(_curLevelFileData);
                        }
                        else
                        {
                            ReopenLoadOutPopup();
                        }
                    }
                    else
                    {
                        Singleton<RefillEnergyController>.Instance.RefillEnergy("Game.ResultView");
                    }
                }
                else
                    Singleton<ExtraBirdsController>.Instance.View.Show();
            }
        }

        /// <summary>
        /// With the counter at 0, closing the friends dialog leads on to the refill energy view.
        /// </summary>
        private void FBDialogClose()
        {
            if (Singleton<ShotCounter>.Instance.GetCounter() == 0)
            {
                Singleton<RefillEnergyController>.Instance.RefillEnergyView.Show();
            }
        }

        /// <summary>
        /// With the counter at 0 or no energy left, closing the refill view leaves the game screen.
        /// </summary>
        private void RefillEnergyClose()
        {
            if (Singleton<ShotCounter>.Instance.GetCounter() == 0
                || PermanentSingleton<EnergyController>.Instance.Energy == 0)
            {
                Singleton<RefillEnergyController>.Instance.RefillEnergyView.HideImmediately();
                PermanentSingleton<NavigationManager>.Instance.Back();
            }
        }

        /// <summary>
        /// Runs on the first LevelReadyAction after each SetHandlers call and then unsubscribes
        /// itself; from then on a launch disables pause and LevelProceedAction enables it again.
        /// </summary>
        private void SetBirdLaunchHandlers()
        {
            Singleton<GameEventManager>.Instance.BirdLaunchAction += DisablePauseButton;
            Singleton<GameEventManager>.Instance.LevelProceedAction += EnablePauseButton;
            Singleton<GameEventManager>.Instance.LevelReadyAction -= SetBirdLaunchHandlers;
        }

        private void GameWebSettingsOnExitButtonClicked()
        {
            Singleton<PauseViewController>.Instance.PauseViewOnQuitButtonClicked();
        }

        /// <summary>
        /// Opens the pause view with the current profile's settings.
        /// </summary>
        private void GameTopViewOnSettingsButtonClicked()
        {
            Singleton<PauseViewController>.Instance.Show(PermanentSingleton<ProfileController>.Instance.Current.Settings);
        }

        /// <summary>
        /// Удаляем обработчики(предотвращаем дублирование).
        /// </summary>
        private void RemoveHandlers()
        {
            // Each manager is checked with Exist before unsubscribing, so this also works during
            // teardown when some managers are gone.
            if (Singleton<GameEventManager>.Exist)
            {
                //Окончание игры
                Singleton<GameEventManager>.Instance.WinAnimationStartedAction -= InstanceOnWinAnimationStartedAction;
                //Старт добавления бонусов
                Singleton<GameEventManager>.Instance.MatchChainProcessStartAction -= MatchAnimationStartAction;

                Singleton<GameEventManager>.Instance.LevelWinAction -= SetLevelCompleteFlag;
                Singleton<GameEventManager>.Instance.LevelLoseAction -= SetLevelCompleteFlag;

                Singleton<GameEventManager>.Instance.LevelReadyAction -= ResetLevelCompleteFlag;
            }

            //Начисление очков
            if (Singleton<ScoreManager>.Exist)
            {
                Singleton<ScoreManager>.Instance.ScoreChanged -= ScoreChanged;
                Singleton<ScoreManager>.Instance.AnimalBonusAdded -= AnimalBonusAdded;
                Singleton<ScoreManager>.Instance.CageBonusAdded -= CageBonusAdded;
            }


            if (Singleton<RefillEnergyController>.Exist)
            {
                Singleton<RefillEnergyController>.Instance.RefillEnergyCallback -= ReopenLoadOutPopup;
            }

            if (Singleton<ShopViewController>.Exist)
            {
                Singleton<ShopViewController>.Instance.ShopUI.CloseClicked -= ShopClose;
            }

            if (Singleton<FBFriendsDialog>.Instance.View != null)
            {
                Singleton<FBFriendsDialog>.Instance.View.Close -= FBDialogClose;
            }

            if (Singleton<RefillEnergyController>.Exist)
            {
                Singleton<RefillEnergyController>.Instance.RefillEnergyView.CloseButtonClicked -= RefillEnergyClose;
            }

            //Пауза
            this.View.GameTopView.SettingsButtonClicked -= GameTopViewOnSettingsButtonClicked;

            if (Singleton<PowerUpsController>.Exist)
            {
            Singleton<PowerUpsController>.Instance.PowerUpUsed -= InstanceOnPowerUpUsed;
            }

            if (Singleton<BoostApplier>.Exist)
            {
                Singleton<BoostApplier>.Instance.BoostApplied -= InstanceOnBoostApplied;
            }
        }

        /// <summary>
        /// Wires the four result buttons; it does nothing when no result view is set.
        /// </summary>
        private void SetResultView()
        {
            if (ResultView != null)
            {
                ResultView.CloseButtonClicked += ResultViewOnCloseButtonClicked;
                ResultView.RetryButtonClicked += ResultViewOnRetryButtonClicked;
                ResultView.ContinueButtonClicked += ResultViewOnContinueButtonClicked;
                ResultView.ConnectFBButtonClicked += FBControlOnConnectFBButtonClicked;
            }
        }

        /// <summary>
        /// Marks the exit and navigates back only after the result view's hide finishes.
        /// </summary>
        private void ResultViewOnCloseButtonClicked()
        {
            IsStartExitFromGame = true;
            ResultView.AfterHideAction += GoBack;
            ResultView.Hide();
        }

        /// <summary>
        /// If the round has ended, closing the load-out also leaves the game once its hide
        /// finishes; otherwise the popup just closes.
        /// </summary>
        private void LoadOutViewOnCloseButtonClicked()
        {
            _loadOutView.Hide();
            if (_isLevelCompleted)
                _loadOutView.AfterHideAction += GoBack;
        }
        
        /// <summary>
        /// Clears the completed flag and the Crashlytics level key, and unsubscribes from the
        /// load-out hide so a later hide does not navigate again.
        /// </summary>
        private void GoBack()
        {
            _isLevelCompleted = false;
            _loadOutView.AfterHideAction -= GoBack;
            Crashlytics.SetKeyValue("GameLevel", string.Empty);
            PermanentSingleton<NavigationManager>.Instance.Back();
        }
        
        /// <summary>
        /// Only a started offer that settings mark for news counts; it sets a map flag and routes
        /// later Retry and Continue to the map.
        /// </summary>
        private void OnChangeStateOffer(GE_Offer.OfferChangeState data)
        {
            if (data.offer.State == OfferState.Started && GameplaySettings.Offers.IsShowNewsForOffer(data.offer.ID))
            {
                PermanentSingleton<NavigationManager>.Instance.AddContextValue("NeenActiveOfferNews", true);
                _offerReceived = true;
            }
        }
        
        /// <summary>
        /// The star particles are hidden first, and the login source names the result popup when it
        /// is showing and the load-out popup otherwise.
        /// </summary>
        private void FBControlOnConnectFBButtonClicked()
        {
            if (ResultView != null && ResultView.Showed)
                ResultView.HideStarstParticles();

            PermanentSingleton<ProfileController>.Instance.ConnectFB(ConnectFBCallback, !_resultView.Showed ? "Game.LoadOutPopup" : "Game.ResultPopup");
        }

        /// <summary>
        /// A null profile means no login and nothing happens. After a login, the map is pointed at
        /// the profile's last element and an open load-out popup is refreshed.
        /// </summary>
        private void ConnectFBCallback(Profile profile)
        {
            if (profile != null)
            {
                PermanentSingleton<NavigationManager>.Instance.AddContextValue("LevelProgressID", profile.GetMapProgress().Last.MapElementID);
                // Refreshes with the stored level once the round has ended, otherwise with the
                // current level.
                if (_loadOutView.Showed)
                {
                    if (_isLevelCompleted)
                    {
                        OpenLoadOutPopup(_curLevelFileData);
                    }
                    else
                    {
                        ReopenLoadOutPopup();
                    }
                }

                PermanentSingleton<ADController>.Instance.TriggerShowCallback();
            }
        }

        /// <summary>
        /// Counts one use per call under the type name, starting at 1 for a new name, then logs it
        /// with shots left, stock count and objectives left.
        /// </summary>
        private void AddUsedBoost(string type, int boostCount, string itemType)
        {
            if (_usedPowerUps.ContainsKey(type))
            {
                _usedPowerUps[type]++;
            }
            else
            {
                _usedPowerUps.Add(type, 1);
            }
            
            PermanentSingleton<AnalyticsController>.Instance.LogBoostUsed(PermanentSingleton<LevelController>.Instance.CurrentLevel, type, itemType, Singleton<ShotCounter>.Instance.GetShotsLeft(), boostCount, GetObjectivesLeft());
        }
        
        private void ShowResultView(Analytics.DataProvider.LevelResultData levelResult, bool hard)
        {
            // Stars are recomputed from the score, giving the same count ShowResult used because
            // the score is the same.
            ResultView.Show(PermanentSingleton<LevelController>.Instance.CurrentLevel, levelResult.Success, levelResult.Score, GetStars(PermanentSingleton<LevelController>.Instance.CurrentLevel, levelResult.Score), hard);
            if(levelResult.Success)
            {
                // Full-screen ads are checked only after a win; attempt logging and the local
                // profile save happen on every result.
                CheckFullScreenAd();
            }
            PermanentSingleton<AnalyticsController>.Instance.LogLevelAttemptEvent(levelResult);
            PermanentSingleton<AnalyticsController>.Instance.LogBossLevelCompleteEvent(levelResult);
            PermanentSingleton<ProfileController>.Instance.SaveProfileLocally();
        }

        /// <summary>
        /// Checks thresholds from 3 stars down and returns the first reached; with thresholds 1000,
        /// 2000 and 3000, a score of 2500 gives 2, and a score below the 1-star threshold gives 0.
        /// </summary>
        private int GetStars(Level level, int points)
        {
            for (int i = 3; i >= 1; i--)
            {
                if (level.GetStarPoints(i) <= points)
                {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// An offer or quest event sends the player to the map instead. Otherwise energy decides:
        /// with energy the load-out reopens now; without it, the refill flow runs and its callback
        /// reopens the load-out.
        /// </summary>
        private void ResultViewOnRetryButtonClicked()
        {
            if (NavigationToMapRequired())
            {
                ForceBackOnMap();
                return;
            }

            if (PermanentSingleton<EnergyController>.Instance.Energy > 0)
            {
                ReopenLoadOutPopup();
            }
            else
            {
                Singleton<RefillEnergyController>.Instance.RefillEnergy("Game.ResultView");
            }
        }

        private void ResultViewOnContinueButtonClicked()
        {
            // Both outcomes of the rate dialog lead to ContinueGame, so the player moves on
            // whatever is chosen.
            if (_rateUsController != null && _rateUsController.IsRateUsRequired())
            {
                _rateUsController.Show(ContinueGame, ContinueGame);
            }
            else
            {
                ContinueGame();
            }
        }

        /// <summary>
        /// Nothing happens for a location before the one holding the last played level. The first
        /// completion marks the location passed and sets map flags, so later completions skip the
        /// flags.
        /// </summary>
        private void CheckLocationPassedAnimation(int level)
        {
            LocationStaticData staticLocationData = LocationDataBase.Instance.GetLocationStaticDataByLevel(level);
            ILocationModel locationModel = LocationFactory.CreateLocationModel(staticLocationData);
            LocationStaticData lastLocationData = GetLastLocation();
            if (staticLocationData.LocationID < lastLocationData.LocationID)
            {
                return;
            }

            bool locationPassed = LocationManager.CheckLocationPassed(locationModel.StaticData.LocationID);
            if (!locationPassed)
            {
                LocationStaticData lastLocationStaticData = LocationDataBase.Instance.LastLocations();
                // The final location sets EndGame; any other sets the new-location animation flag.
                // Both set EndLocation.
                if (locationModel.StaticData.LocationID != lastLocationStaticData.LocationID)
                    PermanentSingleton<NavigationManager>.Instance.AddContextValue("NeenAnimNewLocation", true);
                else
                    PermanentSingleton<NavigationManager>.Instance.AddContextValue("EndGame", true);

                PermanentSingleton<NavigationManager>.Instance.AddContextValue("EndLocation", true);
                LocationManager.SaveLocationPassed(locationModel.StaticData.LocationID);
            }
        }

        /// <summary>
        /// Location of the last level in the profile's progress.
        /// </summary>
        private LocationStaticData GetLastLocation()
        {
            int lastLevelNumber = PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLastLevelProgress().LevelNumber;
            return LocationDataBase.Instance.GetLocationStaticDataByLevel(lastLevelNumber);
        }

        private void ContinueGame()
        {
            int currentLevelNumber = PermanentSingleton<LevelController>.Instance.CurrentLevel.LevelNumber;
            // Level 1 before the first-loading tutorial is done must return to the map.
            bool needShowScreenQuestions = currentLevelNumber == 1 &&
                                           !PermanentSingleton<ProfileController>.Instance.Current.Tutorial.Contains(
                                               "Tutorial_FirstLoading");

            // Any of these conditions ends the session on the map instead of opening the next
            // level's load-out.
            if (GameplaySettings.DailyBonuse.NeedExitToMapForShowDailyBonuse 
                || NavigationToMapRequired()
                || IsEndLocation(currentLevelNumber)
                || needShowScreenQuestions)
            {
                ForceBackOnMap();
                return;
            }

            //отправляем на карточный вид после финального уровня обучения
            if (currentLevelNumber + 1 == 7 &&
                !PermanentSingleton<ProfileController>.Instance.Current.Tutorial.Contains(
                    "TutorialAdsCompleted"))
            {
                ForceBackOnMap();
                return;
            }

            // The next level is looked up by name, so finishing level 5 opens "Level 6"; its
            // leaderboard is requested before the load-out shows.
            string nextLevel = string.Format("Level {0}", (PermanentSingleton<LevelController>.Instance.CurrentLevel.LevelNumber + 1));
            _curLevelFileData =
                PermanentSingleton<LevelController>.Instance.Container.GetLevel(nextLevel).Value;
            GE_Leaderboard.GetLeaderboard leaderboardData = new GE_Leaderboard.GetLeaderboard();
            leaderboardData.idLevel = nextLevel;
            GEvents.Report(leaderboardData, null);
            OpenLoadOutPopup(_curLevelFileData);
        }

        /// <summary>
        /// Hides the result view without animation before navigating back.
        /// </summary>
        private void ForceBackOnMap()
        {
            ResultView.HideImmediately();
            PermanentSingleton<NavigationManager>.Instance.Back();
        }
	    
        private bool IsEndLocation(int level)
        {
            return LocationDBInfoProvider.IsEndOfLocation(level);
        }

        /// <summary>
        /// True once an offer with news has started or a quest event has occurred.
        /// </summary>
        private bool NavigationToMapRequired()
        {
            bool isLuck = _questNotification != null && _questNotification.IsSomeQuestEventHappened;

            return _offerReceived || isLuck;
        }

        /// <summary>
        /// A level without stored progress first gets an empty one with 0 stars and 0 points, so
        /// the popup always receives progress; the prolongation counters are reset for the new
        /// round.
        /// </summary>
        private void OpenLoadOutPopup(LevelFileData fileData)
        {
            _loadOutView.Level = fileData;
            ILevelProgress progress = PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLevelProgress(fileData.LevelID);
            if (progress == null)
            {
                PermanentSingleton<ProfileController>.Instance.Current.GetProgress().AddLevelProgress(fileData.LevelID, 0, 0);
                progress = PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLevelProgress(fileData.LevelID);
            }
            _loadOutView.Show();
            _loadOutView.LevelProgress = progress;
            ResetOnStartLevel();
        }

        private void RemoveResultHandlers()
        {
            if (ResultView != null)
            {
                ResultView.CloseButtonClicked -= ResultViewOnCloseButtonClicked;
                ResultView.RetryButtonClicked -= ResultViewOnRetryButtonClicked;
                ResultView.ContinueButtonClicked -= ResultViewOnContinueButtonClicked;
                ResultView.ConnectFBButtonClicked -= FBControlOnConnectFBButtonClicked;
            }
        }

        private void InstanceOnPowerUpUsed(PowerUpType powerUpType)
        {
            AddUsedPowerUps(powerUpType);
        }

        private void InstanceOnBoostApplied(GameBoostType gameBoostType)
        {
            AddUsedBoost(gameBoostType);
        }

        /// <summary>
        /// Waiting to the end of the frame lets the scene finish setting up before the level and
        /// score bindings are read.
        /// </summary>
        private IEnumerator Initialize()
        {
            yield return new WaitForEndOfFrame();

            if (View != null)
            {
                View.GameTopView.PauseButtonEnabled = false;
                // If no level is loaded yet, the top view gets the level from the first
                // CurrentLevelChanged.
                if (PermanentSingleton<LevelController>.Instance.CurrentLevel != null)
                {
                    View.GameTopView.CurrentLevel = PermanentSingleton<LevelController>.Instance.CurrentLevel;
                }
                else
                {
                    PermanentSingleton<LevelController>.Instance.CurrentLevelChanged += InstanceOnCurrentLevelChanged;
                }
            }

            Singleton<ScoreManager>.Instance.ScoreChanged += ScoreChanged;
            Singleton<ScoreManager>.Instance.AnimalBonusAdded += AnimalBonusAdded;
            Singleton<ScoreManager>.Instance.CageBonusAdded += CageBonusAdded;
            Singleton<GameEventManager>.Instance.WinAnimationStartedAction += InstanceOnWinAnimationStartedAction;
            
            Singleton<GameEventManager>.Instance.LevelRestartInitAction += ResetLevelInit;
            Singleton<GameEventManager>.Instance.LevelRestartInitAction += ResetCurrentElements;
            Singleton<GameEventManager>.Instance.LevelRestartCompleteAction += RestartLevelComplete;

            Singleton<GameEventManager>.Instance.MatchChainProcessStartAction += MatchAnimationStartAction;

            // The first round goes through the same steps a restart triggers: a one-shot
            // level-ready handler and the start popup's goal setup.
            ResetLevelInit();
            RestartLevelComplete();
        }

        /// <summary>
        /// On restart, the top view takes the level again on the next CurrentLevelChanged; that
        /// handler unsubscribes itself.
        /// </summary>
        private void ResetCurrentElements()
        {
            PermanentSingleton<LevelController>.Instance.CurrentLevelChanged += InstanceOnCurrentLevelChanged;
        }

        /// <summary>
        /// Arms LevelReadyAction for one call; the handler removes itself.
        /// </summary>
        private void ResetLevelInit()
        {
            Singleton<GameEventManager>.Instance.LevelReadyAction += LevelReadyAction;
        }

        /// <summary>
        /// Prepares the start popup for the current level's goal when both the level and the popup
        /// exist.
        /// </summary>
        private void RestartLevelComplete()
        {
            if (PermanentSingleton<LevelController>.Instance.CurrentLevel != null && Singleton<UIController>.Instance.Get<StartGamePopup>())
            {
                Singleton<UIController>.Instance.Get<StartGamePopup>().LoadPoupap(PermanentSingleton<LevelController>.Instance.CurrentLevel.Goal);
            }
        }

        /// <summary>
        /// Chain milestones pick a phrase, with 15 taking priority: 30 and 15 show "bubblelegend",
        /// 20 shows "birdtastic" and 25 shows "amazing". 0 also matches the first case.
        /// </summary>
        private void MatchAnimationStartAction(int matchedBirds, int matchNumber)
        {
            if (matchNumber % 15 == 0)
            {
                Singleton<PhrasesView>.Instance.Show("bubblelegend");
            }
            else if (matchNumber % 10 == 0)
            {
                Singleton<PhrasesView>.Instance.Show("birdtastic");
            }
            else if (matchNumber % 5 == 0 && matchNumber % 10 != 0)
            {
                Singleton<PhrasesView>.Instance.Show("amazing");
            }
        }

        /// <summary>
        /// Runs once per round: the bonus round starts, then the start popup is shown now or after
        /// the loading screen hides.
        /// </summary>
        private void LevelReadyAction()
        {
            Singleton<GameEventManager>.Instance.LevelReadyAction -= LevelReadyAction;
            if (_gameProgressController != null)
                _gameProgressController.OnStartNewRound();
            
            if (Singleton<UIController>.Instance.Get<StartGamePopup>() != null)
            {
                // Listens for the start popup's hide so the tutorial can follow it.
                PopupBase.HidePopup += PopupBaseOnHidePopup;

                if(!PermanentSingleton<LoadingController>.Instance.Showed)
                {
                    ShowStartPopup();
                }
                else
                {
                    PermanentSingleton<LoadingController>.Instance.HideFinished += ShowStartPopup;
                }
            }
        }

        /// <summary>
        /// The loading-screen subscription is dropped here so the popup is not shown twice. When a
        /// tutorial will show, the start popup is skipped and the tutorial opens directly.
        /// </summary>
        private void ShowStartPopup()
        {
            if (!Singleton<TutorialController>.Exist)
                return;
            PermanentSingleton<LoadingController>.Instance.HideFinished -= ShowStartPopup;

            if (Singleton<TutorialController>.Instance.WillShown(PermanentSingleton<LevelController>.Instance.CurrentLevel))
            {
                PopupBase.HidePopup -= PopupBaseOnHidePopup;
                ShowTutorial();
            }
            else
            {
                Singleton<UIController>.Instance.Get<StartGamePopup>().Show();
            }
        }

        /// <summary>
        /// Runs once after the tutorial popup closes: it enables pause, starts the player
        /// animation, then deducts each chosen boost from the profile before applying them all to
        /// the board.
        /// </summary>
        private void InstanceOnClosePopUp()
        {
            View.GameTopView.PauseButtonEnabled = true;
            Singleton<TutorialController>.Instance.ClosePopUp -= InstanceOnClosePopUp;
            Singleton<PlayerAnimationController>.Instance.InitAnimationStart();

            foreach (var boost in Boosts)
            {
                PermanentSingleton<ProfileController>.Instance.Current.Boosts.UseBoost(boost.Type);
            }
            Singleton<BoostApplier>.Instance.ApplyBoosts(Boosts);
        }

        /// <summary>
        /// Other popups that hide are ignored; only the start popup triggers the tutorial.
        /// </summary>
        private void PopupBaseOnHidePopup(IPopup popup)
        {
            if (ReferenceEquals(popup, Singleton<UIController>.Instance.Get<StartGamePopup>()))
            {
                PopupBase.HidePopup -= PopupBaseOnHidePopup;
                ShowTutorial();
            }
        }

        /// <summary>
        /// When SetCurrentLevel returns false, the player animation is started here directly.
        /// </summary>
        private void ShowTutorial()
        {
            Singleton<TutorialController>.Instance.ClosePopUp += InstanceOnClosePopUp;
            if (!Singleton<TutorialController>.Instance.SetCurrentLevel(PermanentSingleton<LevelController>.Instance.CurrentLevel))
            {
                Singleton<PlayerAnimationController>.Instance.InitAnimationStart();
            }
        }

        private void InstanceOnLevelWinAction()
        {
            View.GameTopView.PauseButtonEnabled = true;
        }

        /// <summary>
        /// The outro clip loads asynchronously and PlayTheme plays it as music once it is ready.
        /// </summary>
        private void InstanceOnWinAnimationStartedAction()
        {
            View.GameTopView.PauseButtonEnabled = false;
            
            Singleton<AudioLoader>.Instance.GetClip("Outtro", PlayTheme, false);
            Singleton<PhrasesView>.Instance.Show("victory");
        }

        private void PlayTheme(AudioClip clip)
        {
            PermanentSingleton<AudioManager>.Instance.PlayMusic(clip);
        }

        /// <summary>
        /// Each cage or animal bonus adds one collected element, which GetObjectivesLeft reads.
        /// </summary>
        private void CageBonusAdded()
        {
            View.GameTopView.CurrentElements += 1;
        }

        private void AnimalBonusAdded()
        {
            View.GameTopView.CurrentElements += 1;
        }

        /// <summary>
        /// Mirrors every score change on the top bar.
        /// </summary>
        private void ScoreChanged(int i)
        {
            View.GameTopView.Scores = i;
        }

        /// <summary>
        /// One-shot handler: it updates the top view and unsubscribes itself.
        /// </summary>
        private void InstanceOnCurrentLevelChanged(Level level)
        {
            View.GameTopView.CurrentLevel = level;
            PermanentSingleton<LevelController>.Instance.CurrentLevelChanged -= InstanceOnCurrentLevelChanged;
        }

        private void DisablePauseButton()
        {
            View.GameTopView.PauseButtonEnabled = false;
        }

        /// <summary>
        /// Overload matching BirdLaunchAction's signature; the bullet type is ignored.
        /// </summary>
        private void DisablePauseButton(BulletType bulletType)
        {
            DisablePauseButton();
        }

        private void EnablePauseButton()
        {
            View.GameTopView.PauseButtonEnabled = true;
        }

        /// <summary>
        /// The back key is ignored while a message box, reward-ad window, managed window or show
        /// queue is active; otherwise it starts the pause view's quit flow.
        /// </summary>
        private void OnBackButtonClicked()
        {
            if (Singleton<MessageBox>.Instance.IsShow)
            {
                return;
            }

            var adViewImmediately = Singleton<UIController>.Instance.Get<AdsRewardWindow>();
            if (adViewImmediately != null && adViewImmediately.IsShow)
            {
                return;
            }

            // A window open through WindowController keeps the back key for itself.
            if (Singleton<WindowController>.Exist &&  Singleton<WindowController>.Instance.GetCurrentWindow() != null &&  Singleton<WindowController>.Instance.GetCurrentWindow().IsShow)
            {
                Debug.LogErrorFormat("OnBackButtonClicked WindowController ShowPrevious");
                return;
            }

            if(PermanentSingleton<ShowQueueController>.Instance.IsExistQueue)
            {
                Debug.LogErrorFormat("OnBackButtonClicked IsExistQueue");
                return;
            }

            Debug.LogErrorFormat("OnBackButtonClicked QuitButtonClicked");
            Singleton<PauseViewController>.Instance.PauseViewOnQuitButtonClicked();
        }

        private void ShowPreviosWindow()
        {
            Singleton<WindowController>.Instance.ShowPrevious();
        }

        /// <summary>
        /// When no interstitial ad is expected, the level completion is sent with the seconds since
        /// the level started, truncated, so 95.7 seconds is sent as 95.
        /// </summary>
        private void CheckFullScreenAd()
        {
            PermanentSingleton<ADController>.Instance.ShowFullScreenADs();
            if (!PermanentSingleton<ADController>.Instance.IsInterAdsExpected())
            {
                var currentLevel = PermanentSingleton<LevelController>.Instance.CurrentLevel;
                var timePlayed = (DateTime.Now - PermanentSingleton<AnalyticsController>.Instance.GetLevelStartedTime()).TotalSeconds;
                PermanentSingleton<UCPManager>.Instance.SendLevelCompleted(_points, currentLevel.LevelNumber, (int)timePlayed);
            }
        }

        /// <summary>
        /// Bound to both LevelWinAction and LevelLoseAction, so this flag means the round has
        /// ended, not that it was won.
        /// </summary>
        private void SetLevelCompleteFlag()
        {
            _isLevelCompleted = true;
        }

        private void ResetLevelCompleteFlag()
        {
            _isLevelCompleted = false;
        }

        /// <summary>
        /// Called from OpenLoadOutPopup so each round counts its own prolongations.
        /// </summary>
        private void ResetOnStartLevel()
        {
            _countAdProlongation = 0;
            _countBuyProlongation = 0;
        }

        /// <summary>
        ///  Слушаем когда пользователь продлевает ходы
        ///  Пришло общее событие из ProlongGameView
        /// </summary>
        private void OnExtraMoves( GE_Game.ExtraMoves data)
        {
            // Ad-based extensions and bought ones are counted separately for the level result.
            if (data.isAds)
                _countAdProlongation++;
            else
                _countBuyProlongation++;
        }
    }
}
