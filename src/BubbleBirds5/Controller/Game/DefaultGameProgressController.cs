/*
 * Runs the campaign side of a round: it spends energy when a round starts, builds result data with
 * the star gain, and writes stars, score and attempts into the profile and the map progress. On a
 * win it also unlocks the next level and raises end-of-location flags. OnEndRound is the hub: it
 * sets _needNextLevel, which GetCurrentLevelData reads to load the following level, and on success
 * it calls PrepareNextLevelData. GetLevelResultData has to run before OnEndRound, because it reads
 * the stored stars that OnEndRound then overwrites. Hints for the map screen travel as
 * NavigationManager context values, and leaderboard data is requested with GEvents GetLeaderboard
 * messages.
 */
using Analytics;
using Analytics.DataProvider;
using BubbleBirds5.BonusLocation.Logic;
using BubbleBirds5.Energy.Logic;
using BubbleBirds5.Game;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Challenges;
using static BubbleBirds5.GlobalEvents.GE_Leaderboard;
using static BubbleBirds5.GlobalEvents.GE_Offer;
using BubbleBirds5.Leaderboard;
using BubbleBirds5.Model.Level;
using BubbleBirds5.Model.Map;
using BubbleBirds5.Offers.Logic;
using BubbleBirds5.Settings;
using BubbleBirds5.View.Game;
using static BubbleBirds5.View.Game.ResultView;
using CodeStage.AntiCheat.ObscuredTypes;
using CalveVel.Helpers.Singleton;
using Assets.Scripts.QuestSystem.Interfaces;
using CalveVel.Analitycs;
using CalveVel.Controller;
using CalveVel.Controller.Reward;
using CalveVel.Model.Rewards;
using CalveVel.Profile.Progress;
using Assets.Scripts.CardsScreen.Controller;
using Assets.Scripts.CardsScreen.DataBase;
using Assets.Scripts.CardsScreen.Model;
using LevelProgress = CalveVel.Profile.Progress.LevelProgress;

namespace BubbleBirds5.Controller.Game
{
	public class DefaultGameProgressController : GameProgressControllerBase
	{
		/// <summary>
		/// Set by OnEndRound from the round's success and read by GetCurrentLevelData, so the level
		/// loaded after a win is the next one.
		/// </summary>
		private bool _needNextLevel = false;
		/// <summary>
		/// Bonus-location state captured in Init; IsNeedExitToMap compares against it to see
		/// whether the location became active during play.
		/// </summary>
		private bool _prevStateActiveBonusLocation = false;
		private bool _offerReceived = false;

		/// <summary>
		/// Subscribes at construction, before Init runs, so offer changes are seen from the start.
		/// </summary>
		public DefaultGameProgressController()
		{
			GEvents.AddListener<OfferChangeState>(OnOfferStateChange);
		}

		/// <summary>
		/// Base Init must run first, since it sets the profile, logger and level controller that
		/// the rest of this class uses.
		/// </summary>
		public override void Init(Model.Profile.Profile profile, IQuestNotification questNotification, GameView gameView)
		{
			base.Init(profile, questNotification, gameView);
			GetLeaderboard msg = new GetLeaderboard();
			msg.idLevel = PermanentSingleton<LevelController>.Instance.CurrentLevel.ID;
			GEvents.Report(msg);
			_prevStateActiveBonusLocation = PermanentSingleton<BonusLocationController>.Instance.IsActive;
		}

		public override LevelResultData GetLevelResultData(bool success, int points, int countBuyProlongation, int countAdProlongation, int powerUpsCount)
		{
			var resultData = base.GetLevelResultData(success, points, countBuyProlongation, countAdProlongation, powerUpsCount);
			ILevelProgress progress = _profile.GetProgress().GetLevelProgress(resultData.CurrentLevel.ID);
			// Stays 0 when the level has no stored progress, so every star earned counts as new.
			int startStars = 0;
			if (progress != null)
				startStars = progress.Stars;
			else
				_logger.LogExceptionFormat(this, "OnEndLevel: levelProgress is null. Level id {0}!", resultData.CurrentLevel.ID);
			resultData.CountPreviosStars = startStars;
			// For example, 3 stars now over 1 stored gives CountNewStars 2; this can be negative
			// when a replay scores fewer stars.
			resultData.CountNewStars = resultData.Stars - startStars;
			resultData.LevelNumber = resultData.CurrentLevel.LevelNumber;
			return resultData;
		}

		public override bool IsNeedExitToMap()
		{
			// Exits only on the transition to active, not while the location merely stays active
			// since Init.
			if ((PermanentSingleton<BonusLocationController>.Instance.IsActive) && (_prevStateActiveBonusLocation != PermanentSingleton<BonusLocationController>.Instance.IsActive))
			{
				return true;
			}
			return IsEndLocation() || base.IsNeedExitToMap();
		}
		
		public override LevelFileData GetCurrentLevelData()
		{
			// After a win the next number is used: with current level 12, "Level 13" is loaded.
			int levelNumber = _needNextLevel
				? (_levelController.CurrentLevel.LevelNumber + 1)
				: _levelController.CurrentLevel.LevelNumber;
			var level = string.Format("Level {0}", levelNumber);
			var levelFData = _levelController.Container.GetLevel(level).Value;

			GetLeaderboard msg = new GetLeaderboard();
			msg.idLevel = level;
			GEvents.Report(msg);

			return levelFData;
		}

		public override ILevelProgress GetLevelProgress(LevelFileData fileData)
		{
			ILevelProgress levelProgress = _profile.GetProgress().GetLevelProgress(fileData.LevelID);
			// A missing record is created with zero values and read back, so callers always get
			// the stored instance.
			if (levelProgress == null)
			{
				_profile.GetProgress().AddLevelProgress(fileData.LevelID, 0, 0, 0);
				levelProgress = _profile.GetProgress().GetLevelProgress(fileData.LevelID);
			}
			return levelProgress;
		}

		public override bool IsHardLevel(bool success, Level currentLevel)
		{
			bool isHard = false;
			var progress = _profile.GetProgress().GetLevelProgress(currentLevel.ID);
			if (progress != null)
			{
				// Hard only on a win once the stored attempts reach a positive HardAttempts; for
				// example, HardAttempts 3 and 3 attempts gives true, while HardAttempts 0 never
				// does.
				isHard = success && (currentLevel.HardAttempts > 0 && currentLevel.HardAttempts <= progress.Attemps);
			}
			return isHard;
		}

		public override void OnStartNewRound()
		{
			// Each round started costs one energy, and a won round gives one back in OnEndRound.
			PermanentSingleton<EnergyController>.Instance.Energy--;
		}

		public override void OnEndRound(LevelResultData levelResult)
		{
			_needNextLevel = levelResult.Success;

			if (levelResult.Success)
			{
				int energyBefore = PermanentSingleton<EnergyController>.Instance.AnalyticsEnergy;
				// Balances are read before the reward is applied, so the analytics event reports
				// the state before the income.
				float goldCoinsBefore = _profile.Currency.GetCurrency("goldCoins").Value;

				var reward = new EnergyReward(1);
				RewardController.Instance.ApplyReward(RewardApplier.Default, reward);

				AnalyticEventLogger.LogCurrencyBalanceEvent(EventConsts.CurrencyBalanceEvent.CurrencyType.energy,
					EventConsts.CurrencyBalanceEvent.BalanceType.income,
					EventConsts.CurrencyBalanceEvent.SourceType.level_complete, (int)goldCoinsBefore,
					energyBefore);
			}
			else if (levelResult.CurrentLevel.LevelNumber > _profile.GetProgress().GetLastLocationLevelProgress().LevelNumber)
			{
				// Failures are counted only on levels beyond the last location level in progress,
				// not on replays of earlier ones.
				int totalFailsCount = ObscuredPrefs.GetInt("total_fails", 0);
				ObscuredPrefs.SetInt("total_fails", ++totalFailsCount);
			}

			var levelProgress = _profile.GetProgress().GetLevelProgress(levelResult.CurrentLevel.ID);
			if (levelProgress != null)
			{
				int countPreviosStars = levelResult.CountPreviosStars;
				bool success = levelResult.Success;
				// A failed round stores zero stars and score in the new record; attempts are
				// copied over and grow by one only on a failure.
				var curProgress = LevelProgress.Create(levelResult.CurrentLevel.ID, success ? levelResult.Stars : 0, success ? levelResult.Score : 0);
				curProgress.Attemps = levelProgress.Attemps;
				if (!success)
				{
					curProgress.Attemps = levelProgress.Attemps + 1;
				}
				// The leaderboard entry is updated before the record is saved to the profile.
				PermanentSingleton<DataUserLeaderboard>.Instance.UpdateMyScoreToLastLeaderboard(curProgress);
				_profile.GetProgress().AddLevelProgress(curProgress);

				var mapElemProgress = _profile.GetMapProgress().GetProgress(levelResult.CurrentLevel.ID) as LevelElementProgress;
				if (mapElemProgress != null)
				{
					// State is computed from the element's old Stars before a win overwrites them
					// below. A win, or earlier stars, gives Finished; otherwise Opened. A failed
					// replay keeps Finished and its stars and points.
					mapElemProgress.State = success || (!success && mapElemProgress.Stars > 0)
						? MapElementProgressState.Finished
						: MapElementProgressState.Opened;
					mapElemProgress.Stars = success ? levelResult.Stars : mapElemProgress.Stars;
					mapElemProgress.Points = success ? levelResult.Score : mapElemProgress.Points;
					// Map attempts grow on every round, win or loss, unlike the profile record.
					mapElemProgress.Attempts = mapElemProgress.Attempts + 1;
				}

				// Uses the stars stored before this round, from GetLevelResultData: previous 1,
				// now 3 gives 2; a failure gives 0.
				int deltaStars = success ? levelResult.Stars - countPreviosStars : 0;

				if (deltaStars > 0)
				{
					// First stars on this level ask the map to animate moving to the next level.
					if (countPreviosStars == 0)
					{
						PermanentSingleton<NavigationManager>.Instance.AddContextValue("NeenAnimMoveNextLevel", true);
					}

					var msg = new GetStars();
					msg.NumberDeltaStars = deltaStars;
					msg.NumberOnLevel = levelResult.Stars;
					GEvents.Report(msg);
				}
			}

			if (levelResult.Success)
			{
				// Runs after the progress is saved, so the unlock checks see this win.
				PrepareNextLevelData(levelResult.CurrentLevel.LevelNumber);
			}
		}

		public override void OnExitOrRestartLevel()
		{
			var lastLocProgress = _profile.GetProgress().GetLastLocationLevelProgress();
			// Counts an attempt on the last location level's record, which is then pushed to the
			// leaderboard and saved.
			lastLocProgress.Attemps += 1;
			PermanentSingleton<DataUserLeaderboard>.Instance.UpdateMyScoreToLastLeaderboard(lastLocProgress);
			_profile.GetProgress().AddLevelProgress(lastLocProgress);
		}

		public override StateWinView GetStateWin(int scores)
		{
			return CheckCurrentStateShare(scores);
		}

		public override bool ShowNextLevel(bool isSuccess)
		{
			return isSuccess;
		}

		private void OnOfferStateChange(GE_Offer.OfferChangeState eventParams)
		{
			if (eventParams.offer.State == OfferState.Started)
			{
				_offerReceived = true;
			}
		}

		private void PrepareNextLevelData(int currentLevelNumber)
		{
			// The next level's data is used for unlocking, and the current level's data for the
			// LevelProgressID context value.
			var nextLevel = PermanentSingleton<LevelController>.Instance.Container.GetNextFileData(currentLevelNumber);			
			var level = PermanentSingleton<LevelController>.Instance.Container.GetLevelFileData(currentLevelNumber);

			if (IsEndLocation())
			{
				CheckLocationPassedAnimation(currentLevelNumber);
			}
			
			if (level != null)
			{
				PermanentSingleton<NavigationManager>.Instance.AddContextValue("LevelProgressID", level.LevelID);
			}

			if (nextLevel != null)
			{
				var mapCompletedMapId = PermanentSingleton<ProfileController>.Instance.Current.GetMapProgress().Last.MapElementID;
				var mapProgress =
					PermanentSingleton<ProfileController>.Instance.Current.GetMapProgress().GetProgress(mapCompletedMapId);
				var mapElemProgress =
					PermanentSingleton<ProfileController>.Instance.Current.GetMapProgress().GetProgress(nextLevel.LevelID);
				// Unlocks only levels past the last map element and not yet on the map, so replays
				// never add entries twice.
				if ((nextLevel.GetLevelNumber() > mapProgress.GetLevelNumber()) && mapElemProgress == null)
				{
					// A fresh map element plus a zero level-progress record make the next level
					// available.
					var newMapProgress = new LevelElementProgress(nextLevel.LevelID, 0, 0, 1);
					PermanentSingleton<ProfileController>.Instance.Current.GetMapProgress().AddMapElement(newMapProgress);

					var gameProgress = LevelProgress.Create(nextLevel.LevelID, 0, 0);
					PermanentSingleton<ProfileController>.Instance.Current.GetProgress().AddLevelProgress(gameProgress);
				}
			}
		}

		private bool IsEndLocation()
		{
			return LocationDBInfoProvider.IsEndOfLocation(PermanentSingleton<LevelController>.Instance.CurrentLevel.LevelNumber);
		}

		private void CheckLocationPassedAnimation(int level)
		{
			LocationStaticData locationData = LocationDataBase.Instance.GetLocationStaticDataByLevel(level);
			ILocationModel locationModel = LocationFactory.CreateLocationModel(locationData);

			LocationStaticData lastLocationData = GetLastLocation();

			var isLocationPassed = false;

			// Replaying a location earlier than the one holding the last progress shows no
			// animation.
			if (locationData.LocationID < lastLocationData.LocationID)
			{
				return;
			}

			// Flags are raised only the first time a location is passed; SaveLocationPassed below
			// records that.
			isLocationPassed = LocationManager.CheckLocationPassed(locationModel.StaticData.LocationID);

			if (!isLocationPassed)
			{
				LocationStaticData lastLocation = LocationDataBase.Instance.LastLocations();

				// Reaching the end of the final location sets EndGame instead of the new-location
				// animation.
				if (locationModel.StaticData.LocationID != lastLocation.LocationID)
				{
					PermanentSingleton<NavigationManager>.Instance.AddContextValue("NeenAnimNewLocation", true);
				}
				else
				{
					PermanentSingleton<NavigationManager>.Instance.AddContextValue("EndGame", true);
				}

				PermanentSingleton<NavigationManager>.Instance.AddContextValue("EndLocation", true);
				LocationManager.SaveLocationPassed(locationModel.StaticData.LocationID);
			}
		}

		private LocationStaticData GetLastLocation()
		{
			ILevelProgress lastLevelProgress = PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLastLevelProgress();

			return LocationDataBase.Instance.GetLocationStaticDataByLevel(lastLevelProgress.LevelNumber);
		}

		/// <summary>
		/// Picks the win screen variant. With start points 500, a new score of 800 at place 3, and
		/// the place-4 player holding 600, that player counts as beaten and BeatPlayer results.
		/// Otherwise it gives WinAfterLose for at least 4 attempts with no stars at the start,
		/// NewScore for beating the start points, or none.
		/// </summary>
		private StateWinView CheckCurrentStateShare(int newScore)
		{
			StateWinView result = StateWinView.none;
			CalveVel.Users.User beatenPlayer = null;
			DataCashLeaderboard lastLeaderboard = PermanentSingleton<Leaderboard.DataUserLeaderboard>.Instance.LastLeaderBoard;
			int myPlace = 0;
			int targetPlace = 1;

			if (PermanentSingleton<ProfileController>.Instance.Current == null || PermanentSingleton<ProfileController>.Instance.Current.User == null)
			{
				_logger.LogError(this, "Error with ProfileController");
			}

			if (lastLeaderboard != null)
			{
				var myResult = lastLeaderboard.table.GetResult(PermanentSingleton<ProfileController>.Instance.Current.User.ID);
				if (myResult == null)
				{
					_logger.LogError(this, "null myNewResult");
					return result;
				}
				myPlace = myResult.Number;
				// The target is the entry right after this player's place in the table.
				targetPlace = myPlace + 1;

				CalveVel.Model.HighScores.IHighScoreResult targetResult = null;
				beatenPlayer = null;
				var startProgress = PermanentSingleton<Leaderboard.DataUserLeaderboard>.Instance.ProgressOnStartLevel;
				if (startProgress != null)
				{
					if (myResult.Scores > startProgress.Points)
					{
						foreach (var y in lastLeaderboard.table.GetResults())
						{
							if (y.Number == targetPlace)
							{
								targetResult = y;
								break;
							}
						}

						if (targetResult != null && targetResult.Scores > startProgress.Points)
						{
							beatenPlayer = targetResult.User;
						}
						else
						{
							// -1 marks that no player was passed.
							targetPlace = -1;
						}
					}
				}
				else
				{
					_logger.LogError(this, "Leaderboard.DataUserLeaderboard.Instance.ProgressOnStartLevel null");
				}

				if (beatenPlayer != null)
				{
					result = StateWinView.BeatPlayer;
				}
				else if (startProgress != null && lastLeaderboard != null && lastLeaderboard.myCurrentLevelProgress.Attemps >= 4 && startProgress.Stars == 0)
				{
					result = StateWinView.WinAfterLose;
				}
				else if (startProgress != null && newScore > startProgress.Points)
				{
					result = StateWinView.NewScore;
				}
				else
				{
					result = StateWinView.none;
				}
			}
			// Stays none when no leaderboard has been loaded.
			return result;
		}

		private bool NavigationToMapRequired()
		{
			var isSomeQuestEventHappened = _questNotification != null && _questNotification.IsSomeQuestEventHappened;
			return
				_offerReceived ||
				isSomeQuestEventHappened;
		}

	}
}
