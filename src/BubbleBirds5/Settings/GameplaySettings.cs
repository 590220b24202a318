/*
 * Holds game-wide constants, persisted flags, lookup tables and localized text in nested classes,
 * so other code reads keys, limits and strings from one place. Most text properties call
 * ScriptLocalization.Get on every read, so each result follows the active language instead of
 * being cached. Values in Common persist through ObscuredPrefs and are saved as soon as they are
 * set, while the daily-bonus flag lives in the current profile's tutorial list. Levels and Map
 * choose between a base table and a meta-game table on each call, based on whether
 * MetaGameController reports the meta game as active, so their answers change when that flag
 * changes. Game also turns a board row into sprite sorting orders and maps bullet types to bird
 * colors.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using BubbleBirds5.ABTest;
using BubbleBirds5.Controller;
using BubbleBirds5.Game;
using BubbleBirds5.MetaGame.Controller;
using BubbleBirds5.Model.Game.Birds;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile.Progress;
using I2.Loc;
using System.Collections.Generic;

namespace BubbleBirds5.Settings 
{
	public class GameplaySettings
	{
		/// <summary>
		/// Keys, start level and timing for the ad reward box, plus its localized texts.
		/// </summary>
		public class AdsBoxReward
		{
			public const string keyTimeRemaingForNextReward = "TimeRemaingForSecondReward";
			public const string keyAlreadyShowAdsReward = "AlreadyShowAdsReward";
			public const string keyTutorialAdsCompleted = "TutorialAdsCompleted";
			public const string keyTimerBox = "keyTimerBox";

			public const int levelStartTutorial = 7;
			/// <summary>
			/// The interval between boxes is 600 seconds, which is ten minutes.
			/// </summary>
			public const int timerSecForNextBox = 600;

			/// <summary>
			/// This getter and the ones below look up their key in the localization tables on every
			/// read, so a language change shows up on the next access.
			/// </summary>
			public static string titleGetReward
			{
				get
				{
					return ScriptLocalization.Get("AdsBoxReward/titleGetReward");
				}
			}

			public static string descriptionGetReward
			{
				get
				{
					return ScriptLocalization.Get("AdsBoxReward/descriptionGetReward");
				}
			}
			public static string descriptionGetRewardTemporary
			{
				get
				{
					return ScriptLocalization.Get("AdsBoxReward/descriptionGetRewardTemporary");
				}
			}

			public static string msgAskShowVideo
			{
				get
				{
					return ScriptLocalization.Get("AdsBoxReward/msgAskShowVideo");
				}
			}

			/// <summary>
			/// This property reads the LuckyBoxLaterMsg key, not a key matching the property's
			/// name.
			/// </summary>
			public static string msgTimerShowVideo
			{
				get
				{
					return ScriptLocalization.Get("AdsBoxReward/LuckyBoxLaterMsg");
				}
			}
		}
		public class Common
		{
			/// <summary>
			/// Kept only in memory, unlike the prefs-backed values below, so it starts as false on
			/// every launch.
			/// </summary>
			private static bool _IsBlockedUI = false;
			public const string KeyForceUpdate = "forceUpdate";
										
			/// <summary>
			/// Reads 0 when the key has never been written. The setter ignores negative values, so
			/// assigning -1 leaves the stored count as it was. Accepted values are saved to disk at
			/// once.
			/// </summary>
			public static int NumberLaunchSession
			{
				get
				{
					return ObscuredPrefs.GetInt("NumberLaunchSession", 0);
				}
				set
				{
					if (value >= 0)
					{
						ObscuredPrefs.SetInt("NumberLaunchSession", value);
						ObscuredPrefs.Save();
					}
				}
			}
			/// <summary>
			/// Reads true until something stores false, so a fresh install counts as a first
			/// launch.
			/// </summary>
			public static bool FirstLaunch
			{
				get
				{
					return ObscuredPrefs.GetBool("FirstLaunch", true);
				}
				set
				{
					ObscuredPrefs.SetBool("FirstLaunch", value);
					ObscuredPrefs.Save();
				}
			}

			public static bool IsBlockedUI
			{
				get { return _IsBlockedUI; }
				set { _IsBlockedUI = value; }
			}
		}

		/// <summary>
		/// Decides whether the daily bonus still has to be shown. Whether it has been shown is
		/// recorded in the current profile's tutorial list.
		/// </summary>
		public static class DailyBonuse
		{
			public const string KEY_TUTORIAL_DOUBLE_DAILY_BONUSE = "TutorialDoubleDailyBonuse";

			/// <summary>
			/// NeedExitToMapForShowDailyBonuse compares against this value with a strict
			/// greater-than, so a last level of 5 or higher qualifies.
			/// </summary>
			public const int StartShowLevel = 4;
			public const int StartShowSession = 0;

			/// <summary>
			/// The getter checks the current profile's tutorial list for
			/// Tutorial.KeyAlreadyShowDailyBonuse. The setter calls AddStrip only when the
			/// requested value differs from the current one, so assigning true once the key is
			/// present does nothing.
			/// </summary>
			public static bool IsAlreadyShowDailyBonuse
			{
				get { return PermanentSingleton<ProfileController>.Instance.Current.Tutorial.Contains(Tutorial.KeyAlreadyShowDailyBonuse); }
				set
				{
					if (IsAlreadyShowDailyBonuse != value)
					{
						PermanentSingleton<ProfileController>.Instance.Current.Tutorial.AddStrip(Tutorial.KeyAlreadyShowDailyBonuse);
					}
				}
			}

			/// <summary>
			/// Returns false once the bonus has been shown. Otherwise it returns true only when a
			/// last level progress exists and its number is above StartShowLevel. Examples: last
			/// level 4 gives false, level 5 gives true, no progress at all gives false.
			/// </summary>
			public static bool NeedExitToMapForShowDailyBonuse
			{
				get
				{
					if (IsAlreadyShowDailyBonuse)
					{
						return false;
					}
					ILevelProgress levelProgress = PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLastLevelProgress();
					if (levelProgress != null && levelProgress.LevelNumber > StartShowLevel)
					{
						return true;
					}
					return false;
				}
			}
		}
		public class Facebook
		{
			public const int RewardForConnect = 150;
			public const int RewardInviteFriends = 50;
		}
		public class Crashlytics
		{
			public const string KeyCrashLoadScene = "LoadScene";
			public const string KeyCrashShowPopup = "ShowPopup";
			public const string KeyCrashGameLevel = "GameLevel";
		}

		/// <summary>
		/// MaxLive is the lives cap, and RefillEnergySpan is 30 minutes.
		/// </summary>
		public class Profile
		{
			public const int MaxLive = 5;
			public static int StartGoldCoinsAmount
			{
				get
				{
					// Read from the A/B test parameters on each access, so it follows whichever
					// variant is loaded at that moment.
					return ABTestController.Parametres.CountCoinsOnStartGame;
				}
			}

			public static readonly TimeSpan RefillEnergySpan = TimeSpan.FromMinutes(30);
		}

		public class Notification
		{
			public const string KeyProfileNotifCommon = "keyProfileNotifCommon";
		}
	
		public class AssetBundle
		{
			public const string NameBundleChallenges = "challenges";
			public const string NameBundleVirtualFriends = "virtualfriends";
		}
		
		/// <summary>
		/// Keys of tutorial steps recorded in the profile. KeyAlreadyShowDailyBonuse is the key
		/// DailyBonuse reads and writes.
		/// </summary>
		public class Tutorial
		{
			public const int NumLevelOpenAllPowerUp = 6;

			public const string KeyTutorialMapStartLevelCompleted = "TutorialMapStartLevelCompleted";
			public const string KeyTutorialFirstLoading = "Tutorial_FirstLoading";

			public const string KeyTutorialMetaMap01 = "TutorialMetaMap_01";
			public const string KeyTutorialMetaMap02 = "TutorialMetaMap_02";
			public const string KeyTutorialMetaMap03 = "TutorialMetaMap_03";
			public const string KeyTutorialMetaMap04 = "TutorialMetaMap_04";

			public const string KeyAlreadyShowDailyBonuse = "AlreadyShowDailyBonuse";
		}
		
		/// <summary>
		/// Board rendering settings, storage keys and helpers for sorting orders and color
		/// conversion.
		/// </summary>
		public class Game
		{
			public const string KEY_BOSS_ANIM_DATA = "bossDamageAnimData";
			public const string KEY_BUY_EXTRA_MOVES_TIMER = "buyExtraMovesTimer";
			public const string KEY_BUY_EXTRA_MOVES_OFFER = "buyExtraMovesOffer";

			public const string KEY_MOVES = "Boost/ExtraMoves_name";
			public const string KEY_FREE_MOVES = "Common/FreeMoves";

			/// <summary>
			/// Set to bonuse by the bonus location scene; read by the game views and loaders.
			/// </summary>
			public static GameMode GameMode;

			/// <summary>
			/// These offsets are mutable statics, not constants, so changing them at runtime
			/// affects every later layer calculation.
			/// </summary>
			public static int OffsetLayerFx = 100;
			public static int OffsetLayerText = 110;

			public static int CloudLayerOffset = 13;
			public static int ChainLayerOffset = 12;
			public static int SarcophagLayerOffset = 12;

			/// <summary>
			/// Board scroll speeds: one for the initial scroll and one for the normal scroll. The
			/// speed after a tap currently equals the normal speed.
			/// </summary>
			public const float InitSpeedScrollBoard = 2.5f;
			public const float NormalSpeedScrollBoard = 4f;
			public const float BoostSpeedScrollBoardOnTap = 4f;

			/// <summary>
			/// Gives each row a range of 30 sorting orders starting at row*30+1, and offsetUp moves
			/// the value within that range. Example: row 2 with offset 12 gives 60+1+12 = 73. An
			/// offset of 30 or more reaches into a later row's range: row 0 with OffsetLayerFx 100
			/// gives 101, the same value as row 3 with offset 10.
			/// </summary>
			public static int GetLayer(int row, int offsetUp = 0)
			{
				return row * 30 + 1 + offsetUp;
			}

			/// <summary>
			/// Maps each of the six named bullet colors to the bird color of the same name. Every
			/// other bullet type becomes Undefined.
			/// </summary>
			public static BubbleBirds5.Model.Game.Birds.Color ConvertToColorBird(BubbleBirds5.Game.BulletType bulletType)
			{
				switch (bulletType)
				{
					case BulletType.Blue:
						return BubbleBirds5.Model.Game.Birds.Color.Blue;
					case BulletType.Green:
						return BubbleBirds5.Model.Game.Birds.Color.Green;
					case BulletType.Orange:
						return BubbleBirds5.Model.Game.Birds.Color.Orange;
					case BulletType.Pink:
						return BubbleBirds5.Model.Game.Birds.Color.Pink;
					case BulletType.Red:
						return BubbleBirds5.Model.Game.Birds.Color.Red;
					case BulletType.Yellow:
						return BubbleBirds5.Model.Game.Birds.Color.Yellow;
					default:
						return BubbleBirds5.Model.Game.Birds.Color.Undefined;
				}
			}

			/// <summary>
			/// Sets the sorting order of every sprite, particle system, text, Spine renderer and
			/// component in each layer group from the bird's row, column and the group's own
			/// Offset. A null array, null entries and null sub-lists are skipped. Effects give no
			/// column; the default odd column adds no column offset.
			/// </summary>
			public static void SetLayer(Tk2DSpriteArray[] SprLayersArray, int row, int col = 1)
			{
				if (SprLayersArray == null)
				{
					return;
				}
				foreach (var bird in SprLayersArray)
				{
					// Odd columns add 0 and even columns add 1, so a bird in an even column sorts
					// one step above an odd-column bird in the same row with the same Offset.
					// Example: row 1, Offset 2, column 4 gives 30+1+2+1 = 34.
					int oddOrEvenOffset = col % 2 != 0 ? 0 : 1;
					if (bird == null)
					{
						continue;	
					}
					if (bird.Sprites != null)
					{
						foreach (var spr in bird.Sprites)
						{
							if (spr != null)
							{
								spr.SortingOrder = GetLayer(row, bird.Offset + oddOrEvenOffset);
							}
						}
					}
					// Particle systems and texts use only the group Offset and skip the column
					// shift, unlike sprites, Spine renderers and components.
					if (bird.Paricle != null)
					{
						foreach (var particle in bird.Paricle)
						{
							if (particle != null)
							{
								particle.sortingOrder = GetLayer(row, bird.Offset);
							}
						}
					}
					if (bird.Text != null)
					{
						foreach (var text in bird.Text)
						{
							if (text != null)
							{
								text.SortingOrder = GetLayer(row, bird.Offset);
							}
						}
					}
					if (bird.SpineAnim != null)
					{
						foreach (var anim in bird.SpineAnim)
						{
							if (anim != null)
							{
								// A Spine animation is sorted through the MeshRenderer on its own
								// GameObject.
								MeshRenderer rend = anim.gameObject.GetComponent<MeshRenderer>();
								rend.sortingOrder = GetLayer(row, bird.Offset + oddOrEvenOffset);
							}
						}
					}
					if (bird.Components != null)
					{
						foreach (GameComponentBase component in bird.Components)
						{
							if (component != null)
							{
								// Components receive the computed order and apply it through their
								// own SetLayer.
								component.SetLayer(GetLayer(row, bird.Offset + oddOrEvenOffset));
							}
						}
					}
				}
			}

		}

		/// <summary>
		/// The error flag on Obsolete makes any reference to Levels from outside this class a
		/// compile error, even though the members below still describe the level layout.
		/// </summary>
		[Obsolete("This is obsolete code. Do not Use this class", true)]
		public class Levels
		{
			public const int LocationsOnPlanet = 5;
			public const int LevelsOnLocation = 20;

			/// <summary>
			/// 5 locations times 20 levels gives 100 levels per map.
			/// </summary>
			public const int CountLevelOnMap = Levels.LocationsOnPlanet * Levels.LevelsOnLocation;

			/// <summary>
			/// Each entry is the last level of a location. Location n covers the levels after entry
			/// n-1 up to and including entry n: location 1 is 1–20 and location 3 is 41–60. The
			/// planet table works the same way, so planet 1 is levels 1–100 and planet 2 is
			/// 101–200. Each meta table has one location and one planet, both ending at level 20.
			/// </summary>
			private static readonly int[] LocationLevelBase = new int[] { 20, 40, 60, 80, 100, 120, 140, 160, 180, 200 };
			private static readonly int[] LevelPlanetBase = new int[] { 100, 200 };

			private static readonly int[] LocationLevelMetaGame = new int[] { 20 };
			private static readonly int[] LevelPlanetMetaGame = new int[] { 20 };
			
			private static readonly int[] IdPlanetBase = new int[] { 1, 2 };
			private static readonly int[] IdPlanetMeta = new int[] { 1 };

			private static readonly int[] CountStarsPlanetBase = new int[] { 300, 300 };
			private static readonly int[] CountStarsPlanetMeta = new int[] { 60 };


			/// <summary>
			/// Puts the location number into the active naming rule. Example: level 45 outside the
			/// meta game is in location 3 and gives "background 3". A level past the last table
			/// entry gives location -1.
			/// </summary>
			public static string GetLevelBackgroundName(int levelNumber)
			{
				return String.Format(
					PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive ? _metaBackNamingRule : _backNamingRule,
					GetNumLocation(levelNumber));
			}

			private static string _backNamingRule = "background {0}";
			private static string _metaBackNamingRule = "metabackground {0}";
			
			public static string KeyLastLevelMap
			{
				get { return PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive ? "lastMeta" : "last"; }
			}
			
			/// <summary>
			/// Returns the shared static array itself, not a copy, so callers must not write into
			/// it.
			/// </summary>
			public static int[] GetIdPlanets(bool isMeta)
			{
				if (isMeta)
				{
					return IdPlanetMeta;
				}
				return IdPlanetBase;
			}

			public static int[] IdPlanets
			{
				get
				{
					return GetIdPlanets(PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive);
				}
			}

			public static int[] GetCountStarsOnPlanets(bool isMeta)
			{
				if (isMeta)
				{
					return CountStarsPlanetMeta;
				}
				return CountStarsPlanetBase;
			}

			public static int[] CountStarsOnPlanets
			{
				get
				{
					return GetCountStarsOnPlanets(PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive);
				}
			}
					
			/// <summary>
			/// This property and LevelPlanet pick their table from the meta flag on every read, so
			/// they are not cached.
			/// </summary>
			private static int[] LocationLevel
			{
				get
				{
					return GetLocationLevel(PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive);
				}
			}
			
			private static int[] GetLocationLevel(bool isMeta)
			{
				if (isMeta)
				{
					return LocationLevelMetaGame;
				}
				return LocationLevelBase;
			}
			
			private static int[] LevelPlanet
			{
				get
				{
					return GetLevelPlanet(PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive);
				}
			}

			private static int[] GetLevelPlanet(bool isMeta)
			{
				if (isMeta)
				{
					return LevelPlanetMetaGame;
				}
				return LevelPlanetBase;
			}

			public static int CountLocations
			{
				get { return LocationLevel.Length; }
			}

			public static int FirstLevelPlanet(int numPlanet)
			{
				return FirstLevelPlanet(numPlanet, PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive);
			}
			
			/// <summary>
			/// For an in-range planet, returns one more than the previous planet's last level. For
			/// planet 1, LastLevelPlanet(0, ...) returns -1, so the result is 1. Example outside
			/// the meta game: planet 2 gives 100 + 1 = 101. Out-of-range planets give -1.
			/// </summary>
			public static int FirstLevelPlanet(int numPlanet, bool isMeta)
			{
				if (numPlanet > 0 && numPlanet <= GetLevelPlanet(isMeta).Length)
				{
					return LastLevelPlanet(numPlanet - 1, isMeta) >= 0 ? LastLevelPlanet(numPlanet - 1, isMeta) + 1 : 1;
				}
				return -1;
			}

			/// <summary>
			/// Planet numbers start at 1 and index the planet table directly. Anything outside
			/// 1..Length gives -1.
			/// </summary>
			public static int LastLevelPlanet(int numPlanet, bool isMeta)
			{
				if (numPlanet > 0 && numPlanet <= GetLevelPlanet(isMeta).Length)
				{
					return GetLevelPlanet(isMeta)[numPlanet - 1];
				}
				return -1;
			}

			/// <summary>
			/// Planet 1 always starts at location 1. A later planet starts one location after the
			/// location holding the previous planet's last level. Example: planet 2 follows level
			/// 100, which is in location 5, so it starts at location 6. Uses the current meta flag.
			/// </summary>
			public static int GetNumFirstLocationPlanet(int numPlanet)
			{
				if (numPlanet > 0 && numPlanet <= LevelPlanet.Length)
				{
					if (numPlanet == 1)
					{
						return 1;
					}
					return GetNumLocation(LastLevelPlanet(numPlanet - 1, PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive)) + 1;
				}
				return -1;
			}

			/// <summary>
			/// Planet 1 counts the locations up to its last level: level 100 is location 5, so 5. A
			/// later planet gives the difference in location numbers of the two planets' last
			/// levels: location(200) is 10, minus 5, gives 5.
			/// </summary>
			public static int GetCountLocationPlanet(int numPlanet, bool isMeta)
			{
				if (numPlanet > 0 && numPlanet <= GetLevelPlanet(isMeta).Length)
				{
					if (numPlanet == 1)
					{
						return GetNumLocation(LastLevelPlanet(numPlanet, isMeta));
					}
					return GetNumLocation(LastLevelPlanet(numPlanet, isMeta)) - GetNumLocation(LastLevelPlanet(numPlanet - 1, isMeta));
				}
				return -1;
			}

			public static int LastLevelLocation(int locationNum)
			{
				return LastLevelLocation(locationNum, PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive);
			}
			
			/// <summary>
			/// Location numbers start at 1. Location 3 outside the meta game gives 60, and an
			/// out-of-range location gives -1.
			/// </summary>
			public static int LastLevelLocation(int locationNum, bool isMeta)
			{
				if (locationNum > 0 && locationNum <= GetLocationLevel(isMeta).Length)
				{
					return GetLocationLevel(isMeta)[locationNum - 1];
				}
				return -1;
			}

			public static int GetNumLocation(int levelId)
			{
				return GetNumLocation(levelId, PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive);
			}
			
			/// <summary>
			/// Returns the first location whose last level is at least levelId. Example: level 45
			/// fails against 20 and 40 and passes at 60, so index 2 gives location 3. Zero or
			/// negative levels pass the first entry and give 1. Levels above the last entry give
			/// -1.
			/// </summary>
			public static int GetNumLocation(int levelId, bool isMeta)
			{
				for (int i = 0; i < GetLocationLevel(isMeta).Length; i++)
				{
					if (levelId <= GetLocationLevel(isMeta)[i])
					{
						return i + 1;
					}
				}
				return -1;
			}

			public static int GetNumPlanetByLevel(int levelId)
			{
				return GetNumPlanetByLevel(levelId, PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive);
			}
			
			/// <summary>
			/// Same scan over the planet table: level 150 gives planet 2. A level above the last
			/// planet's end logs a warning and returns -1.
			/// </summary>
			public static int GetNumPlanetByLevel(int levelId, bool isMeta)
			{
				for (int i = 0; i < GetLevelPlanet(isMeta).Length; i++)
				{
					if (levelId <= GetLevelPlanet(isMeta)[i])
					{
						return i + 1;
					}
				}
				Debug.LogWarning(String.Format("Couldn find planet id for level {0}, meta = {1}", levelId, PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive));
				return -1;
			}


			public static int GetCountLevelsPlanet(int numPlanet)
			{
				return GetCountLevelsPlanet(numPlanet, PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive);
			}
			
			/// <summary>
			/// Planet 1 returns its last level, which is its level count (100). A later planet
			/// returns the difference of consecutive entries: 200 - 100 = 100. Out-of-range planets
			/// give -1.
			/// </summary>
			public static int GetCountLevelsPlanet(int numPlanet, bool isMeta)
			{
				if (numPlanet > 0 && numPlanet <= GetLevelPlanet(isMeta).Length)
				{
					if (numPlanet == 1)
					{
						return GetLevelPlanet(isMeta)[0];
					}
					return GetLevelPlanet(isMeta)[numPlanet - 1] - GetLevelPlanet(isMeta)[numPlanet - 2];
				}
				return -1;
			}

			/// <summary>
			/// True only for an exact match with a planet's last level, such as 100 or 200 outside
			/// the meta game or 20 inside it. Uses the current meta flag.
			/// </summary>
			public static bool IsEndPlanet(int levelId)
			{
				for (int i = 0; i < LevelPlanet.Length; i++)
				{
					if (levelId == LevelPlanet[i])
					{
						return true;
					}
				}
				return false;
			}

			public static int CountPlanet
			{
				get
				{
					return GetCountPlanet(PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive);
				}
			}

			/// <summary>
			/// The planet count is the planet table's length: 2 in the base game, 1 in the meta
			/// game.
			/// </summary>
			public static int GetCountPlanet(bool isMeta)
			{
				return GetLevelPlanet(isMeta).Length;
			}

		}

		public class Map
		{
			public const int FirstCutSceneLevel = 1;
			public const string KEY_NEED_ACTIVE_OFFER_NEWS = "NeenActiveOfferNews";
			public const string KEY_NEED_ANIM_NEW_LOCATION = "NeenAnimNewLocation";
			public const string KEY_NEED_ANIM_MOVE_NEXT_LEVEL = "NeenAnimMoveNextLevel";
			
			/// <summary>
			/// Prefab names in planet order. NamePrefabsPlanet picks the meta or base array on each
			/// read.
			/// </summary>
			private static string[] _namePrefabPlanetBase = new string[] { "Planet_01", "Planet_02" };
			private static string[] _namePrefabsPlanetMetaGame = new string[] { "Planet_MetaGame" };

			public static string[] NamePrefabsPlanet
			{
				get
				{
					return PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive ? _namePrefabsPlanetMetaGame : _namePrefabPlanetBase;
				}
			}

			/// <summary>
			/// Turns the 1-based planet number into an index. Example outside the meta game: 2
			/// gives "Planet_02". Out-of-range values log an error and return string.Empty.
			/// </summary>
			public static string GetPrefabNamePlanet(int val)
			{
				int index = val - 1;
				if (index >= 0 && index < NamePrefabsPlanet.Length)
				{
					return NamePrefabsPlanet[index];
				}
				Debug.LogError("Error get name prefab planet. Num planet: " + val + " meta active: " + PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive);
				return string.Empty;
			}
		}

		public class Messages
		{
			/// <summary>
			/// Number of times a message is shown before it is hidden.
			/// </summary>
			public const int CountShowMsgBeforeHide = 4;

			public static string PleaseConnectToInternet
			{
				get
				{
					return ScriptLocalization.Get("Popup/Messages/pleaseConnectToInternet");
				}
			}

			public static string ServerNotAvailable
			{
				get
				{
					return ScriptLocalization.Get("Popup/Messages/serverNotAvailable");
				}
			}

			public static string MsgTitleQuestion
			{
				get
				{
					return ScriptLocalization.Get("Popup/Messages/msgTitleQuestion");
				}
			}

			public static string MsgTitleExit
			{
				get
				{
					return ScriptLocalization.Get("Popup/Messages/msgTitleExit");
				}
			}

			public static string MsgTitleError
			{
				get
				{
					return ScriptLocalization.Get("Popup/Messages/msgTitleError");
				}
			}

			public static string MsgTitleInfo
			{
				get
				{
					return ScriptLocalization.Get("Popup/Messages/msgTitleInfo");
				}
			}

			public static string MsgTitleWarning
			{
				get
				{
					return ScriptLocalization.Get("Popup/Messages/msgTitleWarning");
				}
			}

			public static string MsgTitleLuckyBox
			{
				get
				{
					return ScriptLocalization.Get("Popup/Messages/msgTitleLuckyBox");
				}
			}

			public static string MsgUnableDownloadContent
			{
				get
				{
					return ScriptLocalization.Get("Popup/Messages/UnableDownloadContent");
				}
			}

			/// <summary>
			/// Reads the InsufficientDiskSpace warning key, and MsgUnableSaveFile below reads
			/// WritingError, both under Popup/Warning.
			/// </summary>
			public static string MsgUnableUnpackContent
			{
				get
				{
					return ScriptLocalization.Get("Popup/Warning/InsufficientDiskSpace");
				}
			}

			public static string MsgUnableSaveFile
			{
				get
				{
					return ScriptLocalization.Get("Popup/Warning/WritingError");
				}
			}



			/// <summary>
			/// Identifiers of the places that offer ad-based rewards.
			/// </summary>
			public const string KeyAdsRewardMap = "IdAdsRewardMap";
			public const string KeyAdsRewardMapTimer = "IdAdsRewardMapTimer";
			public const string KeyExtraBirdsBoost = "IdExtraBirdsBoost";
			public const string KeyPauseViewAddBirds = "IdPauseViewAddBirds";
		  public const string KeyLoadOutAddBirds = "IdLoadOutAddBirds";
		}
		

		public class MetaGameUtils
		{
			public static string QuestAwardTitle
			{
				get
				{
					return ScriptLocalization.Get("News/News_celebration");
				}
			}
			public static string QuestAwardDescription
			{
				get
				{
					// Formats the localized challenge template with the localized quest title as
					// argument {0}. The title only appears if the template contains that
					// placeholder.
					return string.Format(ScriptLocalization.Get("FB/Share/challengesShortFB"), ScriptLocalization.Get("Quests/Quest_title"));
				}
			}

			/// <summary>
			/// The Dictionary uses the default string comparer, so names match exactly, including
			/// letter case.
			/// </summary>
			private static Dictionary<string, MetaGameConsts.InventoryItemId> _itemIdComparison = new Dictionary<string, MetaGameConsts.InventoryItemId>()
			{
				{ "Undefined", MetaGameConsts.InventoryItemId.Undefined },
				{ "Sprout", MetaGameConsts.InventoryItemId.Sprout },
				{ "Cocoa", MetaGameConsts.InventoryItemId.Cocoa },
				{ "Water", MetaGameConsts.InventoryItemId.Water },
				{ "Hammer", MetaGameConsts.InventoryItemId.Hammer },
				{ "Lumber", MetaGameConsts.InventoryItemId.Lumber },
				{ "Berries", MetaGameConsts.InventoryItemId.Berries },
				{ "EasterEgg", MetaGameConsts.InventoryItemId.EasterEgg }
			};

			/// <summary>
			/// Unknown names map to Undefined instead of throwing. A null id makes ContainsKey
			/// throw ArgumentNullException.
			/// </summary>
			public static MetaGameConsts.InventoryItemId GetItemId(string id)
			{
				return _itemIdComparison.ContainsKey(id) ? _itemIdComparison[id] : MetaGameConsts.InventoryItemId.Undefined;
			}

		}
		

		/// <summary>
		/// Keys that identify queued windows, tutorials and animations. Priority assigns each one a
		/// number.
		/// </summary>
		public class Queue
		{
			public const string KeyTutorialAds = "keyQueueTutorialAds";
			public const string KeyTutorialStartLevel = "keyQueueTutorialStartLevel";

			public const string KeyDailyBonuse = "keyQueueDailyBonuse";

			public const string KeyLimitOffers = "keyQueueLimitOffers";

			public const string KeyRateUs = "keyQueueRateUs";

			public const string KeyGift = "keyQueueGift";

			public const string KeyApplyReward = "keyQueueApplyReward";

			public const string KeyAnimStarsOnMap = "keyAnimStarsOnMap";

			public const string KeyOpenPayGateView = "keyOpenPayGateView";
			public const string KeyUnlockPayGate = "keyUnlockPayGate";

			public const string KeyMetaMapBuilding = "keyQueueMetaMapBuilding";
			
			public const string KeyTutorialMetaMap01 = "keyQueueTutorialMetaMap_01 ";
			public const string KeyTutorialMetaMap02 = "keyQueueTutorialMetaMap_02";
			public const string KeyTutorialMetaMap03 = "keyQueueTutorialMetaMap_03";
			public const string KeyTutorialMetaMap04 = "keyQueueTutorialMetaMap_04";
			
			public const string KeyTutorialMetaMapBoxReward = "keyQueueTutorialMetaMapBoxReward";

			public const string KeyVdNews = "keyQueueVDNews";
			public const string KeyOfferNews = "keyQueueStarterPackPromo";

			public const string KeyMapAnimEagle = "keyAnimEagle";

      public const string KeyTutorialFirstLoading = "keyQueueTutorialFirstLoading";

			public const string KeyAbTestAdsNews = "keyQueueTestAdsNews";

			public const string KeyShop = "keyShop";
			public const string KeyQuestWindow = "keyQuestWindow";
			public const string KeyQuestNewsWindow = "keyQuestNewsWindow";
			public const string KeyQuestLoseWindow = "keyQuestLoseWindow";
			public const string KeyChestRewardWindow = "keyChestRewardWindow";

            public const string KeyQuestEarlyNewsWindow = "keyQuestEarlyNewsWindow";
            public const string KeyInternetConnectionErrorPopup = "keyInternetConnectionErrorPopup";

            public const string KeyQuestPulseAnimation = "KeyQuestPulseAnimation";

			/// <summary>
			/// Several entries share a value, such as all the quest windows at 4. The order between
			/// equal priorities is not decided here.
			/// </summary>
			public class Priority
			{
				public const int WindowApplyReward = 1;
				public const int LimitedOffer = 2;
				public const int RateUs = 3;
				public const int TutorialMetaMap01 = 4;
				public const int QuestWindow = 4;
				public const int QuestNewsWindow = 4;
				public const int QuestLoseWindow = 4;
				public const int ChestRewardWindow = 4;
				public const int QuestPulseAnimation = 4;
                public const int QuestEarlyNewsWindow = 4;
                public const int InternetConnectionErrorPopup = 4;
                public const int Gift = 5;
				public const int Shop = 5;
				public const int TutorialStartLevel = 5;
				public const int TutorialMetaMap02 = 5;
				public const int TutorialMetaMap03 = 5;
				public const int TutorialMetaMap04 = 5;
				public const int TutorialMetaMapBoxReward = 5;
				public const int AnimMapGoToLevel = 6;
				public const int TutorialAds = 8;

				public const int OfferNews = 10;
				public const int VdNews = 10;

				public const int AbTestAdsNews = 5;

				public const int MapAnimEagle = 11;
				

				public const int DailyBonuse = 12;
				public const int FirstLoading = 18;

				public const int HighPriorityWindowReward = 90;
				public const int PriorityQuestAward = 91;
				public const int PriorityOnTapBtn = 95;
				public const int WindowAdsReward = 98;
				public const int UpdateVersion = 99;
				public const int MetaMapBuilding = 100;
			}
		}

		public class Share
		{
			public static readonly int LimitNameLenght = 11;
			public static readonly int NumberLoseForShowMsg = 4;
			public static readonly string UrlRedirect = "https://melteria.com/games/bubble-birds-v/";

			/// <summary>
			/// Names of up to LimitNameLenght (11) characters are returned unchanged. Longer names
			/// are replaced entirely by the localized default name, not cut short. Example: a
			/// 12-character name gives DefaultReplaceName.
			/// </summary>
			public static string CheckName(string name)
			{
				return name.Length <= LimitNameLenght ? name : DefaultReplaceName;
			}

			public static string BottomMsgFb
			{
				get
				{
					return ScriptLocalization.Get("FB/Share/bottomMsgFB");
				}
			}

			public static string DefaultReplaceName
			{
				get
				{
					return ScriptLocalization.Get("FB/Share/defaultReplaceName");
				}
			}

			public static string BeatFriendFull
			{
				get
				{
					return ScriptLocalization.Get("FB/Share/beatFriendFull");
				}
			}

			public static string BeatFriendShortFb
			{
				get
				{
					return ScriptLocalization.Get("FB/Share/beatFriendShortFB");
				}
			}

			public static string BeatFriendShortUi
			{
				get
				{
					return ScriptLocalization.Get("FB/Share/beatFriendShortUI");
				}
			}

			public static string NewScoreFull
			{
				get
				{
					return ScriptLocalization.Get("FB/Share/newScoreFull");
				}
			}

			public static string NewScoreShortFb
			{
				get
				{
					return ScriptLocalization.Get("FB/Share/newScoreShortFB");
				}
			}

			public static string NewScoreShortUi
			{
				get
				{
					return ScriptLocalization.Get("FB/Share/newScoreShortUI");
				}
			}

			public static string WinAfterLoseFull
			{
				get
				{
					return ScriptLocalization.Get("FB/Share/winAfterLoseFull");
				}
			}

			public static string WinAfterLoseShortFb
			{
				get
				{
					return ScriptLocalization.Get("FB/Share/winAfterLoseShortFB");
				}
			}

			public static string WinAfterLoseShortUi
			{
				get
				{
					return ScriptLocalization.Get("FB/Share/winAfterLoseShortUI");
				}
			}

			public static string NormalWinShortUi
			{
				get
				{
					return ScriptLocalization.Get("FB/Share/normalWinShortUI");
				}
			}

			public static string NormalWinFull
			{
				get
				{
					return ScriptLocalization.Get("FB/Share/normalWinFull");
				}
			}

			public static string NormalWinShortFb
			{
				get
				{
					return ScriptLocalization.Get("FB/Share/normalWinShortFB");
				}
			}

			public static string ChallengesShortFb
			{
				get
				{
					return ScriptLocalization.Get("FB/Share/challengesShortFB");
				}
			}

			public static string ChallengesFullFb
			{
				get
				{
					return ScriptLocalization.Get("FB/Share/challengesFullFB");
				}
			}
		}

		public class Offers
		{
			public const string StarterPackId = "StarterPackId";

			/// <summary>
			/// Built from Shop's two temporary pack ids. These are compile-time constants, so their
			/// values are already set when this list is initialized.
			/// </summary>
			private static List<string> _idSupportedNewsOffers = new List<string>{Shop.STARTER_PACK_TEMPORARY_ID, Shop.PURCHASE_PACK_TEMPORARY_ID};

			public const string KeyIdLastPack = "keyIdLastPack";
			public const string KeyCountLoseHeart = "keyCountLoseHeart";
			public const string KeyIsActiveStarterPack = "keyIsActiveStarterPack";
			public const string KeyTimerStopAutoShow = "StopAutoShowABTestNews";

			/// <summary>
			/// Uses an exact, case-sensitive match against those two ids. StarterPackId is not in
			/// the list, so it gives false.
			/// </summary>
			public static bool IsShowNewsForOffer(string id)
			{
				return _idSupportedNewsOffers.Contains(id);
			}
		}
		
		public static class Shop 
		{
			public const string PURCHASE_PACK_TEMPORARY_ID = "PurchasePack";
			public const string STARTER_PACK_TEMPORARY_ID = "StarterPack";
		}
		
		public class NoAdsSettings
		{
			public const int NO_ADS_SHOW_START_LEVEL = 5;

			/// <summary>
			/// Auto-showing the no-ads offer stops for seven days. This is a mutable static, not a
			/// constant.
			/// </summary>
			public static TimeSpan timerStopAutoShowNoAds = TimeSpan.FromDays(7);
		}

		/// <summary>
		/// All three properties below look up the same msgAdsNoAvaliable key and return the same
		/// localized text.
		/// </summary>
		public class VideoReward
		{
			public static string MsgAdsNoAvaliable
			{
				get
				{
					return ScriptLocalization.Get("Popup/VideoReward/msgAdsNoAvaliable");
				}
			}

			public static string MsgFailAds
			{
				get
				{
					return ScriptLocalization.Get("Popup/VideoReward/msgAdsNoAvaliable");
				}
			}

			public static string FailInternetConnection
			{
				get
				{
					return ScriptLocalization.Get("Popup/VideoReward/msgAdsNoAvaliable");
				}
			}
		}

	}
}
