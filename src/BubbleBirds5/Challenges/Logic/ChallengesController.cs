/*
 * Keeps the game's challenge list, built from a Challenges.json file fetched over HTTP, and
 * reports challenge completions and challenge rewards to analytics. InitChallenges stores a
 * one-shot callback and starts a load. LoadResponseCallback parses only an OK response, and
 * ParseJSONAllChallenges destroys and replaces every Challenge before running that callback. Each
 * profile update triggers the same reload, so the list is rebuilt whenever the user changes. The
 * query properties filter the shared allChallenges list into new lists, and the static helpers
 * turn lower-cased JSON strings into condition objects and game enum values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BubbleBirds5.Challenges.Conditions;
using BubbleBirds5.Challenges.UI;
using Boomlagoon.JSON;
using BubbleBirds5.Controller;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Model.Game.Birds;
using BubbleBirds5.Model.Level;
using Controller;
using CalveVel.Analitycs;
using CalveVel.Controller;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;
using CalveVel.Profile;
using UnityEngine;

namespace BubbleBirds5.Challenges.Logic
{
    /// <summary>
    /// Reached through the PermanentSingleton base; Init must run before events reach the handlers
    /// below.
    /// </summary>
    public class ChallengesController : PermanentSingleton<ChallengesController>
    {
        public event Action onChangeProgressChallenges;

        /// <summary>
        /// Serialized, so it shows in the Inspector, but ParseJSONAllChallenges clears and refills
        /// it on every successful load, and every query here reads from it.
        /// </summary>
        [SerializeField] private List<Challenge> allChallenges = new List<Challenge>();

        /// <summary>
        /// Init Controller
        /// </summary>
        public override void Init()
        {
            // Each listener added here is removed in Dispose; keep both lists in step so no
            // handler outlives the controller.
            GEvents.AddListener<GE_Common.UpdateUserProfile>(OnUpdateUserProfile);
            GEvents.AddListener<GE_Challenges.CompleteChallenge>(OnCompleteChallenge);
            GEvents.AddListener<GE_Rewards.ApplyRewardsUI>(OnApplyRewards);
            base.Init();
        }

        public override void Dispose()
        {
            GEvents.RemoveListener<GE_Common.UpdateUserProfile>(OnUpdateUserProfile);
            GEvents.RemoveListener<GE_Challenges.CompleteChallenge>(OnCompleteChallenge);
            GEvents.RemoveListener<GE_Rewards.ApplyRewardsUI>(OnApplyRewards);
            base.Dispose();
        }

        /// <summary>
        /// Runs once: it is cleared after the first successful parse, so reloads from profile
        /// updates do not call it again. If the response fails, it stays set and fires on the next
        /// successful parse.
        /// </summary>
        private Action onLoadChallenges;

        /// <summary>
        /// Calling this again before the load finishes replaces the earlier callback, so only the
        /// latest one runs.
        /// </summary>
        public void InitChallenges(Action onLoad)
        {
            onLoadChallenges = onLoad;
            LoadChallenges();
        }

        /// <summary>
        /// Returns one name per level, with levels counted from 1. For example, challenges with 3
        /// levels and 1 level give four names: levels 1, 2 and 3 of the first, then level 1 of the
        /// second. The list is empty before any load.
        /// </summary>
        public List<string> GetNameIconForAllChallenges()
        {
            var lstName = new List<string>();
            foreach (var ch in allChallenges)
            {
                for (int i = 0; i < ch.NumberLevels; i++)
                {
                    lstName.Add(ch.GetNameImageShare(i + 1));
                }
            }

            return lstName;
        }

        /// <summary>
        /// Picks challenges whose ActiveCondition is set. A new list is built on each read, so
        /// callers can change it without touching allChallenges.
        /// </summary>
        public List<Challenge> CurrentActiveChallenges
        {
            get
            {
                var ret = new List<Challenge>();
                foreach (var ch in allChallenges)
                {
                    if (ch.ActiveCondition != null)
                    {
                        ret.Add(ch);
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// Same filter as CurrentActiveChallenges, but on CompletedCondition.
        /// </summary>
        public List<Challenge> CurrentEndChallenges
        {
            get
            {
                List<Challenge> ret = new List<Challenge>();
                List<Challenge> l = allChallenges;
                foreach (var ch in l)
                {
                    if (ch.CompletedCondition != null)
                    {
                        ret.Add(ch);
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// Copies only the list; the Challenge objects inside are the same instances the controller
        /// holds.
        /// </summary>
        public List<Challenge> AllChallenges
        {
            get
            {
                var lstAll = new List<Challenge>();
                lstAll.AddRange(allChallenges);
                return lstAll;
            }
        }

        /// <summary>
        /// Reads the saved profile, not allChallenges, and adds up the stored Level of each entry.
        /// For example, entries at levels 2 and 3 give 5.
        /// </summary>
        public int NumberEndConditionAllChallenges()
        {
            int retVal = 0;
            Dictionary<string, ChallengeData> challengesCurrentUser = PermanentSingleton<ProfileController>.Instance.Current.Challenges.GetChallenges();
            foreach (var completedChallenge in challengesCurrentUser)
            {
                retVal += completedChallenge.Value.Level;
            }

            return retVal;
        }

        /// <summary>
        /// Counts profile entries, not levels, so the example above gives 2.
        /// </summary>
        public int CountConditionAllChallenge => PermanentSingleton<ProfileController>.Instance.Current.Challenges.GetChallenges().Count;

        /// <summary>
        /// Колво выполненных челленжей
        /// </summary>
        public int NumberCurrentCompleteChallenges
        {
            // Uses the same test as CurrentCompletedChallenges, so it equals that list's Count.
            get
            {
                int count = 0;
                List<Challenge> l = allChallenges;
                foreach (var ch in l)
                {
                    if (ch.ActiveCondition != null && ch.ActiveCondition.IsCompleteCondition)
                    {
                        count++;
                    }
                }

                return count;
            }
        }

        public List<Challenge> CurrentCompletedChallenges
        {
            get
            {
                List<Challenge> ret = new List<Challenge>();
                List<Challenge> l = allChallenges;
                foreach (var ch in l)
                {
                    if (ch.ActiveCondition != null && ch.ActiveCondition.IsCompleteCondition)
                    {
                        ret.Add(ch);
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// Known ids are matched after ToLower, and these cases use the same strings as
        /// ChallengeIDs. A null type throws on ToLower.
        /// </summary>
        public static BaseChallengeCondition GetConditionByType(string type)
        {
            switch ((type.ToLower()))
            {
                case "allstars": return new ConditionAllStars();
                case "getstarsonlevel": return new ConditionStarsOnLevel();
                case "swapperlevel": return new ConditionSwapperLevel();
                case "logtofacebook": return new ConditionSyncedUp();
                case "saveanimals": return new ConditionSaveAnimals();
                case "destroytypebird": return new ConditionDestroyTypeBird();
                case "destroycolorbird": return new ConditionDestroyColorBird();
                case "completedtypelevel": return new ConditionCompletedTypeLevel();
                case "launchbird": return new ConditionLaunchBird();
                case "matchesinrow": return new ConditionMatchesInRow();
                case "swappertotal": return new ConditionSwapperTotal();
                case "activebird": return new ConditionActiveBird();
                case "sendlive": return new ConditionSendLive();

                default:
                {
                    // The fallback uses the string as given, not lower-cased, as a class name in
                    // the Conditions namespace. Type.GetType with a name that is not
                    // assembly-qualified only searches the calling assembly and mscorlib.
                    string nameClass = string.Format("BubbleBirds5.Challenges.Conditions.{0}", type);
                    Type curType = Type.GetType(nameClass);
                    if (curType != null)
                    {
                        // The result is null if the type does not derive from
                        // BaseChallengeCondition. Activator.CreateInstance needs a public
                        // parameterless constructor.
                        return Activator.CreateInstance(curType) as BaseChallengeCondition;
                    }

                    return null;
                }
            }
        }

        /// <summary>
        /// Loads the texture synchronously from Resources and passes null as the callback's second
        /// argument. When either the callback or the texture is null, the callback is skipped and
        /// an exception is logged.
        /// </summary>
        public static void GetIconForChallenge(string nameIcon, Action<Texture, object> onLoadTexture)
        {
            string path = string.Format("Textures/Challenges/{0}", nameIcon);


            var texture = Resources.Load<Texture>(path);
            if (onLoadTexture != null && texture != null)
            {
                onLoadTexture(texture, null);
            }
            else
            {
                Debug.LogException(new Exception(string.Format("Unable to load {0} icon from Resurces!", path)));
            }
        }

        /// <summary>
        /// Returns false for an unknown id, the same as for a challenge that is not incremental.
        /// </summary>
        public bool IsChallengeIncremental(string challengeID)
        {
            var ch = GetChallengeByID(challengeID);

            if (ch != null)
            {
                return ch.IsIncremental;
            }

            return false;
        }

        #region Load json

        private void LoadChallenges()
        {
            // The overlay is keyed by this class name. LoadResponseCallback hides it whatever the
            // response state, including parse failures.
            LoadingController.Instance.Show("ChallengesController", "LoadChallenges", true);
            XSFHttpManager.Instance.GetFileAsString("Challenges.json", LoadResponseCallback, null);
        }

        #endregion

        /// <summary>
        /// Each profile update reloads everything, and Challenge objects taken from the old list
        /// are OnDestroy'd and dropped.
        /// </summary>
        private void OnUpdateUserProfile(GE_Common.UpdateUserProfile data)
        {
            LoadChallenges();
        }

        private void OnCompleteChallenge(GE_Challenges.CompleteChallenge data)
        {
            // Reports the level as ActiveCondition.Level plus 1 for challenges with more than one
            // level, and unchanged for single-level ones. For example, Level 0 of a 3-level
            // challenge is sent as 1. The last argument adds saved profile levels to the number of
            // active conditions that are complete.
            AnalyticsController.Instance.AchievementCompleted(
                data.challenge.ID, data.challenge.ActiveCondition.Level + (data.challenge.NumberLevels <= 1 ? 0 : 1), data.challenge.ActiveCondition.Rewards,
                NumberEndConditionAllChallenges() + NumberCurrentCompleteChallenges);    
        }

        private void OnApplyRewards(GE_Rewards.ApplyRewardsUI data)
        {
            // Only rewards that carry a challenge id are reported; rewards from other sources pass
            // through untouched.
            if (data.info != null && !string.IsNullOrEmpty(data.info.challengeId))
            {
                // Uses the same level adjustment as OnCompleteChallenge, but reads it from the
                // reward info.
                AnalyticsController.Instance.AchievementRewarded(
                    data.info.challengeId, data.info.challengeLevel +
                                           (data.info.challengeNumberLevels <= 1 ? 0 : 1), data.rewards,
                    NumberEndConditionAllChallenges() + NumberCurrentCompleteChallenges,
                    ChallengesView.openLocation);
                
                AnalyticsManager.Instance.SendEvent("af_achievement_unlocked", new Dictionary<string, object>()
                {
                    {"af_description", data.info.challengeId}
                }, AnalyticsType.Appsflyer);
            }
        }

        /// <summary>
        /// A response that is not OK leaves the existing list untouched. A parse exception is
        /// logged and swallowed, and because parsing clears the list first, the list may then be
        /// empty or only partly filled.
        /// </summary>
        private void LoadResponseCallback(HttpResult httpResult)
        {
            if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK)
            {
                try
                {
                    ParseJSONAllChallenges(httpResult.ResponseString);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            LoadingController.Instance.Hide("ChallengesController", "LoadResponseCallback");
        }

        private void ParseJSONAllChallenges(string json)
        {
            // Old challenges get OnDestroy before the clear, while they can still be reached.
            foreach (var challenge in allChallenges)
            {
                challenge.OnDestroy();
            }
            allChallenges.Clear();

            var arr = JSONArray.Parse(json);
            foreach (var value in arr)
            {
                var challenge = new Challenge();
                // Each element of the JSON array must be an object; its fields are handed to
                // Challenge.Init.
                challenge.Init(value.Obj);

                allChallenges.Add(challenge);
            }

            // Runs only after the whole array is added, so the callback sees the complete list.
            if (onLoadChallenges != null) onLoadChallenges();
            onLoadChallenges = null;
        }
        
        public Challenge GetChallengeByID(string challengeID)
        {
            // Uses an exact, case-sensitive match and returns the first hit. It returns null when
            // no challenge has this id.
            return allChallenges.FirstOrDefault((challenge) => { return challenge.ID.Equals(challengeID); });
        }

        /// <summary>
        /// Unknown strings fall back to BossX7, the same as "boss", so a mistyped value cannot be
        /// told from a real boss entry. A null string throws.
        /// </summary>
        public static BubbleBirds5.Game.ElementType GetTypeBird(string typeString)
        {
            switch ((typeString.ToLower()))
            {
                case "simple": return BubbleBirds5.Game.ElementType.BirdSimple;
                case "lightning": return BubbleBirds5.Game.ElementType.BirdLightning;
                case "medic": return BubbleBirds5.Game.ElementType.BirdMedic;
                case "zombie": return BubbleBirds5.Game.ElementType.BirdZombie;
                case "metal": return BubbleBirds5.Game.ElementType.BirdMetal;
                case "ice": return BubbleBirds5.Game.ElementType.BirdIce;
                case "tornado": return BubbleBirds5.Game.ElementType.BirdTornado;
                case "rainbow": return BubbleBirds5.Game.ElementType.BirdRainbow;
                case "cage": return BubbleBirds5.Game.ElementType.BirdCaged;
                case "birdnest": return BubbleBirds5.Game.ElementType.BirdNest;
                case "boss": return BubbleBirds5.Game.ElementType.BossX7;

                default: return BubbleBirds5.Game.ElementType.BossX7;
            }
        }

        /// <summary>
        /// Unknown strings fall back to Boss, the same as "boss".
        /// </summary>
        public static LevelGoal GetTypeLevel(string typeString)
        {
            switch ((typeString.ToLower()))
            {
                case "boss": return LevelGoal.Boss;
                case "nest": return LevelGoal.Nest;
                case "cages": return LevelGoal.Cages;
                case "animal": return LevelGoal.Animal;

                default: return LevelGoal.Boss;
            }
        }

        /// <summary>
        /// Unknown strings fall back to Pink, the same as "pink".
        /// </summary>
        public static BubbleBirds5.Model.Game.Birds.Color GetTypeColorBird(string typeString)
        {
            switch ((typeString.ToLower()))
            {
                case "red": return BubbleBirds5.Model.Game.Birds.Color.Red;
                case "orange": return BubbleBirds5.Model.Game.Birds.Color.Orange;
                case "yellow": return BubbleBirds5.Model.Game.Birds.Color.Yellow;
                case "green": return BubbleBirds5.Model.Game.Birds.Color.Green;
                case "blue": return BubbleBirds5.Model.Game.Birds.Color.Blue;
                case "pink": return BubbleBirds5.Model.Game.Birds.Color.Pink;

                default: return BubbleBirds5.Model.Game.Birds.Color.Pink;
            }
        }

        /// <summary>
        /// Unknown strings fall back to TypeFire, the same as "fire".
        /// </summary>
        public static BubbleBirds5.Game.BulletType GetTypeBullet(string typeString)
        {
            switch ((typeString.ToLower()))
            {
                case "red": return BubbleBirds5.Game.BulletType.Red;
                case "orange": return BubbleBirds5.Game.BulletType.Orange;
                case "yellow": return BubbleBirds5.Game.BulletType.Yellow;
                case "green": return BubbleBirds5.Game.BulletType.Green;
                case "blue": return BubbleBirds5.Game.BulletType.Blue;
                case "pink": return BubbleBirds5.Game.BulletType.Pink;
                case "rainbow": return BubbleBirds5.Game.BulletType.TypeRainbow;
                case "bomb": return BubbleBirds5.Game.BulletType.TypeBomb;
                case "fire": return BubbleBirds5.Game.BulletType.TypeFire;

                default: return BubbleBirds5.Game.BulletType.TypeFire;
            }
        }

        /// <summary>
        /// Editor-only helper, run from the component's Inspector context menu. It reports 100
        /// EndShoot(true) events through GEvents.
        /// </summary>
        [ContextMenu("TestMatch")]
        private void TestMatch()
        {
            for (int i = 0; i < 100; i++)
            {
                GEvents.Report(GE_Game.EndShoot.Create(true));
            }
        }
    }

    /// <summary>
    /// These strings match the lower-case cases in GetConditionByType.
    /// </summary>
    public static class ChallengeIDs
    {
        public static string AllStars = "allstars";
        public static string GetStarsOnLevel = "getstarsonlevel";
        public static string SwapperLevel = "swapperlevel";
        public static string LogToFacebook = "logtofacebook";
        public static string SaveAnimals = "saveanimals";
        public static string DestroyTypeBird = "destroytypebird";
        public static string DestroyColorBird = "destroycolorbird";
        public static string CompletedTypeLevel = "completedtypelevel";
        public static string LaunchBird = "launchbird";
        public static string MatchesInRow = "matchesinrow";
        public static string SwapperTotal = "swappertotal";
        public static string ActiveBird = "activebird";
        public static string SendLive = "sendlive";
    }

    public class ProgressCondition
    {
        public int curValue;
        public int maxValue;
        public float percentCompleted;
    }
}
