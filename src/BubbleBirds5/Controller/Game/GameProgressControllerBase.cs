/*
 * Shared base for game-progress controllers: it holds the profile, logger, level controller, view
 * and quest notifier set in Init, and builds the level result data from the board, shot counter
 * and aim statistics. Offer listening is done here: a started offer that is set to show news sets
 * a context value and a flag, and that flag makes IsNeedExitToMap return true. Subclasses supply
 * level loading, progress storage, hardness and round handling. Init must precede other calls, and
 * Destroy removes the offer listener.
 */
using Analytics.DataProvider;
using BubbleBirds5.Game;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Logger;
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Level;
using BubbleBirds5.Model.Profile;
using BubbleBirds5.Offers.Logic;
using BubbleBirds5.Settings;
using BubbleBirds5.View.Game;
using static BubbleBirds5.View.Game.ResultView;
using CalveVel.Helpers.Singleton;
using Assets.Scripts.QuestSystem.Interfaces;
using System.Linq;
using CalveVel.Analitycs;
using CalveVel.Controller;
using CalveVel.Model.Rewards;
using CalveVel.Profile.Progress;
using Melteria.Logger.Logic.LogProvider;
using GE_Offer = BubbleBirds5.GlobalEvents.GE_Offer;

namespace BubbleBirds5.Controller.Game
{
	public abstract class GameProgressControllerBase : IGameProgressController
	{
		protected Profile _profile;
		protected CustomLogProvider _logger;
		protected LevelController _levelController;
		protected GameView _gameView;
		protected IQuestNotification _questNotification;

		/// <summary>
		/// Set only by OnChangeStateOffer and read by this class's NavigationToMapRequired.
		/// </summary>
		private bool _offerReceived = false;

		public abstract LevelFileData GetCurrentLevelData();
		public abstract ILevelProgress GetLevelProgress(LevelFileData fileData);
		public abstract bool IsHardLevel(bool success, Level currentLevel);
		public abstract void OnEndRound(LevelResultData levelResult);
		public abstract void OnExitOrRestartLevel();
		public abstract bool ShowNextLevel(bool isSuccess);
		public abstract StateWinView GetStateWin(int scores);

		public int GetObjectivesLeft()
		{
			if (PermanentSingleton<LevelController>.Instance.CurrentLevel.Type ==
			    Model.Level.LevelType.Rotate)
			{
				// Rotate levels report the board's bird counter less one.
				return Singleton<GameBoardManager>.Instance.GetBirdsCounter() - 1;
			}

			if (PermanentSingleton<LevelController>.Instance.CurrentLevel.Goal == LevelGoal.ClearTheGameBoard)
			{
				return _gameView.GameTopView.CurrentElements;
			}

			// Other goals count what is still needed: a goal of 20 with 12 current elements leaves
			// 8.
			return _gameView.GameTopView.CurrentLevel.GoalElementsCount -
			       _gameView.GameTopView.CurrentElements;
		}

		public virtual void Init(Profile profile, IQuestNotification questNotification, GameView gameView)
		{
			_profile = profile;
			_questNotification = questNotification;
			_gameView = gameView;
			_logger = PermanentSingleton<LoggerController>.Instance.Logger;
			_levelController = PermanentSingleton<LevelController>.Instance;
			GEvents.AddListener<GE_Offer.OfferChangeState>(OnChangeStateOffer);
		}

		public virtual void Destroy()
		{
			GEvents.RemoveListener<GE_Offer.OfferChangeState>(OnChangeStateOffer);
		}

		public virtual bool IsNeedExitToMap()
		{
			Level currentLevel = PermanentSingleton<LevelController>.Instance.CurrentLevel;
			int levelNumber = currentLevel.LevelNumber;

			bool isFirstLevel = levelNumber == 1 && !PermanentSingleton<ProfileController>.Instance.Current.Tutorial.Contains("Tutorial_FirstLoading");

			// Exits for a pending daily bonus, a shown offer or quest event, level 1 before the
			// first-loading tutorial, or level 6 before the ads tutorial is done.
			if (GameplaySettings.DailyBonuse.NeedExitToMapForShowDailyBonuse ||
			    NavigationToMapRequired() || isFirstLevel ||
			    (((levelNumber + 1) == (7)) && (!PermanentSingleton<ProfileController>.Instance.Current.Tutorial.Contains("TutorialAdsCompleted"))))
			{
			
				return true;
			}
			return false;
		}

		public virtual void OnShowResultView(LevelResultData levelResult)
		{
			PermanentSingleton<ProfileController>.Instance.SaveProfileLocally();
		}

		public virtual void ForceCompleteCurrentLevel() { }

		public virtual void OnStartNewRound() { }

		/// <summary>
		/// Collects the round's figures from the level, shot counter, board and sight singletons;
		/// IsHardLevel is answered by the subclass.
		/// </summary>
		public virtual LevelResultData GetLevelResultData(bool success, int points, int countBuyProlongation, int countAdProlongation, int powerUpsCount)
		{
			int movesLevelStart = PermanentSingleton<LevelController>.Instance.CurrentLevel.BallsCount;
			int addMoves = Singleton<ShotCounter>.Instance.BonusMovesCount;
			int movesLeft = Singleton<ShotCounter>.Instance.GetShotsLeft();
			int stars = GetStars(PermanentSingleton<LevelController>.Instance.CurrentLevel, points);
			int gameFieldBirdsCountStart = PermanentSingleton<LevelController>.Instance.CurrentLevel.Board.GetElements(true).Count();
			int gameFieldBirdsCountRemaining = Singleton<GameBoardManager>.Instance.GetBirdsCounter();
			Level level = PermanentSingleton<LevelController>.Instance.CurrentLevel;
			bool hard = IsHardLevel(success, level);

			return new LevelResultData
			{
				CurrentLevel = level,
				GoalElementsCount = level.GoalElementsCount,
				Goal = level.Goal.ToString(),
				Stars = stars,
				Success = success,
				MovesLeft = movesLeft,
				GameFieldBirdsCountStart = gameFieldBirdsCountStart,
				MovesLevelStart = movesLevelStart,
				GameFieldBirdsCountRemaining = gameFieldBirdsCountRemaining,
				MovesAdd = addMoves,
				PowerUpsCount = powerUpsCount,
				ExtraMovesBought = IsMovesBought(),
				ObjectsLeft = GetObjectivesLeft(),
				Score = points,
				Result = !success ? (movesLeft <= 0 ? "failed" : "not finished") : "passed",
				CountBuyProlongation = countBuyProlongation,
				CountAdProlongation = countAdProlongation,
				LostEnergy = 0,
				AverageAimTime = Singleton<GameSight>.Instance.GetAverageAimTime(),
				AverageGoodShotDistance = Singleton<GameSight>.Instance.GetAverageGoodDistance(),
				AverageBadShotDistance = Singleton<GameSight>.Instance.GetAverageBadDistance(),
				RicochetShotsCount = Singleton<GameSight>.Instance.GetRicochetShotsCount(),
				Hard = hard
			};
		}

		private bool NavigationToMapRequired()
		{
			var isSomeQuestEventHappened = _questNotification != null && _questNotification.IsSomeQuestEventHappened;
			return
				_offerReceived ||
				isSomeQuestEventHappened;
		}

		private void OnChangeStateOffer(BubbleBirds5.GlobalEvents.GE_Offer.OfferChangeState data)
		{
			// Only offers set to show news cause the map exit and the offer-news hint.
			if (data.offer.State == OfferState.Started && GameplaySettings.Offers.IsShowNewsForOffer(data.offer.ID))
			{
				PermanentSingleton<NavigationManager>.Instance.AddContextValue("NeenActiveOfferNews", true);
				_offerReceived = true;
			}
		}

		private bool IsMovesBought()
		{
			return Singleton<ExtraBirdsController>.Instance.BuyExtraBalls;
		}

		private int GetStars(Level level, int points)
		{
			// Checks thresholds from 3 down: with thresholds of 1000, 2000 and 3000, a score of
			// 2500 gives 2 stars, and a score below 1000 gives 0.
			int stars = 3;
			while (stars >= 1)
			{
				var levStar = level.GetStarPoints(stars);
				if (levStar <= points)
				{
					return stars;
				}
				stars--;
			}
			return 0;
		}
	}
}
