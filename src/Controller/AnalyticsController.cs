/*
 * Turns game, shop, ad, social and progress actions into named analytics events. Each event is
 * built as a dictionary of string keys to values and handed to AnalyticsManager.Instance.SendEvent
 * with an AnalyticsType target. Most methods read live state from ProfileController,
 * EnergyController, LevelController, MetaGameController and PlayerPrefs, so the coins, energy and
 * level numbers they log are the values at the moment of the call. When an event also goes to the
 * Inga target, that target gets a copied dictionary. Three fields link pairs of calls: a level
 * start time, a Facebook connect source and a rewarded video source. Each is set by one method and
 * read by a later one, and on pause and quit a snapshot of player attributes is pushed through
 * UpdateInfinarioAttributes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Analytics;
using Analytics.DataProvider;
using Assets.Scripts.CardsScreen.DataBase;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Energy.Logic;
using BubbleBirds5.Game;
using BubbleBirds5.Logger;
using BubbleBirds5.MetaGame.Controller;
using UnityEngine;
using CalveVel.Analitycs;
using CalveVel.Controller;
using CalveVel.Helpers.Purchase.Store;
using BubbleBirds5.Model.Boosts;
using BubbleBirds5.Model.Permanents;
using BubbleBirds5.Model.Level;
using CalveVel.Model.GamePurchases;
using CalveVel.Model.Rewards;
using CalveVel.Model.Shop;
using CalveVel.Profile;
using BubbleBirds5.Model.PowerUps;
using Melteria.Logger.Logic;
using BubbleBirds5.Controller.Permanents;

namespace Controller
{
    /// <summary>
    /// Holds little state of its own: the three fields below tie pairs of calls together, and the
    /// two logger fields are filled by Init.
    /// </summary>
    public class AnalyticsController : CalveVel.Helpers.Singleton.PermanentSingleton<AnalyticsController>
    {
        /// <summary>
        /// Set to DateTime.Now by LogLevelStarted and read by LogLevelAttemptEvent for
        /// time_on_level and by GetLevelStartedTime. Until the first LogLevelStarted it holds
        /// default(DateTime), so a level end logged before any start measures its seconds from
        /// DateTime.MinValue.
        /// </summary>
        private DateTime _levelStartTime;
        /// <summary>
        /// Stored by LogFacebookConnectPresented and sent as location by LogFacebookLogin. It stays
        /// null if a login is logged before any connect screen, and otherwise keeps the value from
        /// the most recent screen.
        /// </summary>
        private string _fbConnectSource;
        /// <summary>
        /// Set only through SetRewardVideoSource and read as location by LogRewardedAdPresented. It
        /// is never cleared, so every later rewarded ad reuses it until it is set again.
        /// </summary>
        private string _rewardVideoSource;

        /// <summary>
        /// Used for local log lines by the banner and rewarded ad methods and by the private
        /// SendEvent. Those methods dereference it, so they need Init to have run first.
        /// </summary>
        private Melteria.Logger.Logic.LogProvider.CustomLogProvider _logger;
        /// <summary>
        /// Checked in SendEvent to decide whether the readable event string is built and written at
        /// all.
        /// </summary>
        private ILogFilter _logFilter;

        public AnalyticsController() { }

        /// <summary>
        /// Takes the logger and the filter from LoggerController before calling the base
        /// initialization, so both fields are already set when base.Init runs.
        /// </summary>
        public override void Init()
        {
            _logger = LoggerController.Instance.Logger;
            _logFilter = LoggerController.Instance.LogFilter;

            base.Init();
        }

        /// <summary>
        /// Plain passthrough for callers that build their own parameters; it adds no common keys
        /// such as game_version or level_number.
        /// </summary>
        public void LogEvent(string eventId, Dictionary<string, object> parameters, AnalyticsType aType)
        {
            AnalyticsManager.Instance.SendEvent(eventId, parameters, aType);
        }

        /// <summary>
        /// Logs an in-level item use for the Infinario target. Only the number of the level
        /// argument is read. boostsCount is sent as number_in_player_bank exactly as given, so the
        /// caller decides whether it counts before or after the use. Coins come from the goldCoins
        /// currency at call time.
        /// </summary>
        public void LogBoostUsed(BubbleBirds5.Model.Level.Level level, string boostType, string itemType,
            int movesLeft, int boostsCount, int objectivesLeft)
        {
            AnalyticsManager.Instance.SendEvent("item_used",
                new Dictionary<string, object>
                {
                    {"level_number", level.LevelNumber},
                    {"moves_left", movesLeft},
                    {"name", boostType},
                    {"item_type", itemType},
                    {
                        "number_in_player_bank",
                        boostsCount
                    },
                    {
                        "number_of_energy",
                        EnergyController.Instance.AnalyticsEnergy
                    }, // Всегда должем логрировать актуальное ЦЕЕЕЕЕЕЛОЕ количество энергии
                    {"coins", ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value},
                    {"objectives_left", objectivesLeft},
                    { "game_version", BundleConsts.BUNDLE_VERSION }
                    
                }, AnalyticsType.Infinario);
        }

        /// <summary>
        /// Sends try_hard_purchase. The coin balance is the live goldCoins value, and addCoins is
        /// passed through unchanged as amount_of_coins. The dollar price goes through
        /// TruncateFloat, and item_tag may hold null. session_number reads total_sessions from
        /// PlayerPrefs and defaults to 0.
        /// </summary>
        public void TryLogPurchaseItem(IShopItem shopItem, string gamePlace, int addCoins)
        {
            var dict = new Dictionary<string, object>
            {
                {"coins_balance_before", ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value},
                {"amount_of_coins", addCoins},
                {
                    "level_number",
                    ProfileController.Instance.Current.GetProgress().GetLastLevelProgress().LevelNumber
                },
                {"location", gamePlace},
                {"name", shopItem.KeyForAnalytics},
                {"number_of_energy", EnergyController.Instance.AnalyticsEnergy},
                {"payment_system", EventConsts.GetPaymentSystem()},
                {"price", TruncateFloat(shopItem.ShopItemInfo.CostDollars)},
                {"item_tag", GetItemTag(shopItem)},
                {"game_version", BundleConsts.BUNDLE_VERSION},
                {"session_number", PlayerPrefs.GetInt("total_sessions", 0)}
            };

            AnalyticsManager.Instance.SendEvent("try_hard_purchase", dict, AnalyticsType.Infinario);
        }

        /// <summary>
        /// Unlike TryLogPurchaseItem, the coin amount here is derived: the current goldCoins
        /// balance minus balanceBefore. The caller must therefore capture balanceBefore before the
        /// coins are credited and call this after the credit. For example, 120 before and 620 now
        /// gives 500. isPurchaseValidate is true only for StoreValidationType.Validated.
        /// </summary>
        public void LogPurchaseItem(IShopItem shopItem, string gamePlace, float balanceBefore,
            IStoreResponse response)
        {
            var dict = new Dictionary<string, object>
            {
                {"coins_balance_after", ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value},
                {"coins_balance_before", balanceBefore},
                {
                    "amount_of_coins",
                    ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value - balanceBefore
                },
                {
                    "level_number",
                    ProfileController.Instance.Current.GetProgress().GetLastLevelProgress().LevelNumber
                },
                {"location", gamePlace},
                {"name", shopItem.KeyForAnalytics},
                {"number_of_energy", EnergyController.Instance.AnalyticsEnergy},
                {"payment_system", EventConsts.GetPaymentSystem()},
                {"price", TruncateFloat(shopItem.ShopItemInfo.CostDollars)},
                {"item_tag", GetItemTag(shopItem)},
                { "game_version", BundleConsts.BUNDLE_VERSION },
                { "session_number", PlayerPrefs.GetInt("total_sessions", 0) },
                {"isPurchaseValidate", response.GetValidationStatus() == StoreValidationType.Validated}
            };

            // The same entries go to two targets. The Inga send gets its own dictionary instance
            // copied from dict, so the two calls never share one dictionary object.
            AnalyticsManager.Instance.SendEvent("hard_purchase", dict, AnalyticsType.Infinario);
            var dictInga = new Dictionary<string, object>(dict);
            AnalyticsManager.Instance.SendEvent("hard_purchase", dictInga, AnalyticsType.Inga);

            // Energy is read once and passed on. balanceBefore is cast to int, which drops any
            // fraction (250.7 becomes 250), and the event is logged as income from a purchase.
            int currentEnergy = EnergyController.Instance.AnalyticsEnergy;
            AnalyticEventLogger.LogCurrencyBalanceEvent(EventConsts.CurrencyBalanceEvent.CurrencyType.coin, EventConsts.CurrencyBalanceEvent.BalanceType.income, EventConsts.CurrencyBalanceEvent.SourceType.purchase, (int)balanceBefore, currentEnergy);
        }

        /// <summary>
        /// Failure counterpart of LogPurchaseItem. The balance is read now rather than passed in,
        /// and the entries add the store's error message and the caller's network flag. Nothing
        /// goes to the Inga target or to the currency balance log.
        /// </summary>
        public void LogPurchaseFailure(IShopItem shopItem, string gamePlace, int addCoins,
            IStoreResponse response, bool isNetworkAwailable)
        {
            var dict = new Dictionary<string, object>
            {
                {"coins_balance_before", ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value},
                {"amount_of_coins", addCoins},
                {
                    "level_number",
                    ProfileController.Instance.Current.GetProgress().GetLastLevelProgress().LevelNumber
                },
                {"location", gamePlace},
                {"name", shopItem.KeyForAnalytics},
                {"number_of_energy", EnergyController.Instance.AnalyticsEnergy},
                {"payment_system", EventConsts.GetPaymentSystem()},
                {"price", TruncateFloat(shopItem.ShopItemInfo.CostDollars)},
                {"item_tag", GetItemTag(shopItem)},
                { "game_version", BundleConsts.BUNDLE_VERSION},
                { "session_number", PlayerPrefs.GetInt("total_sessions", 0) },
                { "failureReason", response.GetErrorMessage() },
                {"isPurchaseValidate", response.GetValidationStatus() == StoreValidationType.Validated},
                 {"is_network_available", isNetworkAwailable},
            };

            AnalyticsManager.Instance.SendEvent("hard_purchase_failure", dict, AnalyticsType.Infinario);
        }

        /// <summary>
        /// Formats a dollar price with at most two fractional digits, using only the third digit to
        /// decide whether to raise the second. Traces: 5 gives "5" (no dot), 4.99 gives "4.99" (two
        /// digits or fewer), 12.345 gives "12.35" (third digit 5 is above 4), and 1.234 gives
        /// "1.23" (third digit 4 keeps the first two). Digits after the third are ignored.
        /// </summary>
        private string TruncateFloat(float targetFloat)
        {
            string floatString = targetFloat.ToString(CultureInfo.InvariantCulture);
            floatString = floatString.Replace(',', '.');

            // A string without a dot is a whole number and is returned unchanged.
            if (floatString.IndexOf(".", StringComparison.Ordinal) == -1)
            {
                return floatString;
            }

            string integerPart = floatString.Substring(0, floatString.IndexOf(".", StringComparison.Ordinal));
            string fractionalString = floatString.Substring(floatString.IndexOf(".", StringComparison.Ordinal) + 1);

            // Fractions of one or two digits need no rounding, so the full string is returned.
            if (fractionalString.Length <= 2)
            {
                return floatString;
            }

            int secondSymbol;

            // Both digit reads use TryParse. If the second fractional character is not a digit,
            // the fraction is simply cut to its first two characters.
            if (int.TryParse(fractionalString.Substring(1, 1), out secondSymbol))
            {
                int lastSymbol;
                // When the third digit is 5 to 9, the second digit is raised by one, as long as
                // the result stays a single digit.
                if (int.TryParse(fractionalString.Substring(2, 1), out lastSymbol) && lastSymbol > 4)
                {
                    if (secondSymbol + 1 < 10)
                    {
                        secondSymbol++;
                    }

                    // Rebuilds the fraction from the unchanged first digit and the possibly raised
                    // second digit, so "345" becomes "35".
                    fractionalString = string.Format("{0}{1}", fractionalString.Substring(0, 1), secondSymbol);
                }
                else
                {
                    fractionalString = fractionalString.Substring(0, 2);
                }
            }
            else
            {
                fractionalString = fractionalString.Substring(0, 2);
            }

            return string.Format("{0}.{1}", integerPart, fractionalString);
        }

        /// <summary>
        /// Only rewards of type SpecialReward get a tag. Every other item yields null, which is
        /// still stored as the item_tag value in the purchase dictionaries.
        /// </summary>
        private string GetItemTag(IShopItem curItem)
        {
            if (curItem.Reward is SpecialReward)
            {
                return "special_offer";
            }

            return null;
        }

        /// <summary>
        /// Logs a coin purchase as soft_purchase. coins_spent is the unit cost times count, so a
        /// cost of 40 with count 3 gives 120; count defaults to 1. The level comes from
        /// GetLastLocationLevelProgress, whereas the hard purchase events use GetLastLevelProgress.
        /// </summary>
        public void LogGamePurchase(IGamePurchase gamePurchase, string gamePlace, float balanceBefore, int count = 1)
        {
            var dict = new Dictionary<string, object>
            {
                {"location", gamePlace},
                {"name", gamePurchase.Name},
                {"type", gamePurchase.PurchaseType},
                {"coins_spent", gamePurchase.Cost.Value * count},
                {"coins_balance_after", ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value},
                {"coins_balance_before", balanceBefore},
                {"amount_bought", gamePurchase.Reward.AnalyticAmountBought},
                {"item_bought", gamePurchase.Reward.AnalyticInfo},
                {
                    "level_number",
                    ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber
                },
                // Дополнительные параметры для разбивки
                { "game_version", BundleConsts.BUNDLE_VERSION },
                { "session_number", PlayerPrefs.GetInt("total_sessions", 0) },
                { "is_meta_level", MetaGameController.Instance.IsMetaGameActive }
            };
            // Energy is read before sending. The expense balance event then receives balanceBefore
            // truncated to int.
            int currentEnergy = EnergyController.Instance.AnalyticsEnergy;
            AnalyticsManager.Instance.SendEvent("soft_purchase", dict, AnalyticsType.Infinario);
            AnalyticEventLogger.LogCurrencyBalanceEvent(EventConsts.CurrencyBalanceEvent.CurrencyType.coin, EventConsts.CurrencyBalanceEvent.BalanceType.expense, EventConsts.CurrencyBalanceEvent.SourceType.purchase, (int)balanceBefore, currentEnergy);
        }

        /// <summary>
        /// coinsAmount, cost, type and scrName pass through unchanged. The currency entry is fixed
        /// to "coins" whatever the type argument holds.
        /// </summary>
        public void LogNotEnoughScreenPresented(int coinsAmount, int cost, string type, string scrName)
        {
            AnalyticsManager.Instance.SendEvent("not_enough_screen_presented",
                new Dictionary<string, object>
                {
                    {"currency", "coins"},
                    {"amount", coinsAmount},
                    {"cost", cost},
                    {"level_number", ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber},
                    {"type", type },
                    {"name", scrName }
                }, AnalyticsType.Infinario);
        }

        /// <summary>
        /// Both timestamps are formatted with the invariant culture, so the strings do not depend
        /// on the device locale.
        /// </summary>
        public void LogDetectHackTime(DateTime currentTime, DateTime oldTime)
        {
            AnalyticsManager.Instance.SendEvent("HackTime", new Dictionary<string, object>
            {
                {"currentTime", currentTime.ToString(CultureInfo.InvariantCulture)},
                {"prevTime", oldTime.ToString(CultureInfo.InvariantCulture)}
            }, AnalyticsType.Infinario);
        }

        /// <summary>
        /// One finished attempt sends up to four events: af_level_achieved to Appsflyer on every
        /// call, af_tutorial_completion for one level only, and level_end to both Infinario and
        /// Inga. time_on_level is measured from _levelStartTime, so LogLevelStarted must have run
        /// for this attempt.
        /// </summary>
        public void LogLevelAttemptEvent(LevelResultData levelResult)
        {
            AnalyticsManager.Instance.SendEvent("af_level_achieved", new Dictionary<string, object>()
            {
                {"af_level",Convert.ToString( levelResult.LevelNumber)},
            }, AnalyticsType.Appsflyer);
            // Checks only the level number, not the result of the attempt, so a failed attempt on
            // that level also sends it.
            if (levelResult.LevelNumber == 19)
            {
                AnalyticsManager.Instance.SendEvent("af_tutorial_completion", new Dictionary<string, object>()
                {
                    {string.Empty, string.Empty},
                }, AnalyticsType.Appsflyer);
            }
            // Share of the goal already collected. With a goal of 20 and 5 left, (20 - 5) / 20 =
            // 0.75, sent as "0.750" through F3. A goal within FloatTolerance of zero yields 0
            // instead of dividing by it.
            float socloseFactor = (Math.Abs(levelResult.GoalElementsCount) > GameConsts.FloatTolerance)
                ? (float)(levelResult.GoalElementsCount - levelResult.ObjectsLeft) / levelResult.GoalElementsCount
                : 0;
            // current_energy subtracts LostEnergy from the live energy value. passed_before is
            // true when this level is below the last location level reached. balance_stars and
            // actual_stars both hold the same CalcProgress total, and acs_worked is always false.
            // number_prolongations adds ad and coin prolongations, so 1 and 2 give 3.
            var dict = new Dictionary<string, object>
            {
                {"level_number", levelResult.LevelNumber},
                {"time_on_level", (DateTime.Now - _levelStartTime).TotalSeconds},
                {"result", levelResult.Result},
                {"moves_left", levelResult.MovesLeft},
                {"birds_total", levelResult.GameFieldBirdsCountStart},
                {"moves_total", levelResult.MovesLevelStart},
                {"birds_left", levelResult.GameFieldBirdsCountRemaining},
                {"moves_bought", levelResult.MovesAdd},
                {"objective_type", levelResult.Goal},
                {"objective_goal", levelResult.GoalElementsCount},
                {"objectives_remaining", levelResult.ObjectsLeft},
                {"soclose_factor", socloseFactor.ToString("F3")},
                {"boosts_used", levelResult.PowerUpsCount},
                {
                    "current_energy",
                    EnergyController.Instance.AnalyticsEnergy - levelResult.LostEnergy
                },
                {"coins", ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value},
                {"score", levelResult.Score},
                {"stars", levelResult.Stars},
                // Дополнительные параметры для разбивки
                { "game_version", BundleConsts.BUNDLE_VERSION },
                { "session_number", PlayerPrefs.GetInt("total_sessions", 0) },
                { "acs_worked", false },
                { "passed_before", levelResult.LevelNumber < ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber },
                { "extra_moves_bought", levelResult.ExtraMovesBought },
                { "balance_stars", CalcProgress() },
                { "actual_stars", CalcProgress() },
                { "extra_moves_ads", levelResult.CountAdProlongation > 0 },
                { "extra_moves_coins", levelResult.CountBuyProlongation > 0 },
                { "number_ads_prolongations", levelResult.CountAdProlongation },
                { "number_prolongations", levelResult.CountAdProlongation + levelResult.CountBuyProlongation },
                
                {"average_aim_time", levelResult.AverageAimTime },
                {"average_good_aim_distance", levelResult.AverageGoodShotDistance },
                {"average_bad_aim_distance", levelResult.AverageBadShotDistance },
                {"ricochet_shots_count", levelResult.RicochetShotsCount }
            };

            // Sends the entries to Infinario first, then a copied dictionary to Inga.
            AnalyticsManager.Instance.SendEvent("level_end", dict, AnalyticsType.Infinario);
            var dictInga = new Dictionary<string, object>(dict);
            AnalyticsManager.Instance.SendEvent("level_end", dictInga, AnalyticsType.Inga);
        }

        /// <summary>
        /// categoryName is stored under name and currencyType under type. The level uses
        /// GetLastLevelProgress.
        /// </summary>
        public void LogStoreOpened(string categoryName, string source, string currencyType)
        {
            AnalyticsManager.Instance.SendEvent("store_opened", new Dictionary<string, object>
            {
                {"name", categoryName},
                {"type", currencyType},
                {"source", source},
                {
                    "level_number",
                    ProfileController.Instance.Current.GetProgress().GetLastLevelProgress().LevelNumber
                },
                {"coins", ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value},
                {"number_of_energy", EnergyController.Instance.AnalyticsEnergy},
                { "game_version", BundleConsts.BUNDLE_VERSION }
            }, AnalyticsType.Infinario);
        }

        /// <summary>
        /// The event name depends on whether the meta game is active. In meta mode the levelNumber
        /// argument stays under level_number, and the last level from GetLastLevelProgress is added
        /// under level, so both numbers are sent.
        /// </summary>
        public void LogLevelPresented(int levelNumber)
        {
            bool isMetaGameActive = MetaGameController.Instance.IsMetaGameActive;

            string eventName = (!isMetaGameActive)
                ? "level_presented"
                : "meta_level_presented";

            var logParams = new Dictionary<string, object>
            {
                { "level_number", levelNumber },
                { "game_version", BundleConsts.BUNDLE_VERSION }
            };

            if (isMetaGameActive)
            {
                int level = ProfileController.Instance.Current.GetProgress().GetLastLevelProgress().LevelNumber;
                logParams.Add("level", level);
            }

            AnalyticsManager.Instance.SendEvent(eventName, logParams, AnalyticsType.Infinario);
        }

        /// <summary>
        /// Sends the last location level under the key level rather than level_number.
        /// </summary>
        public void LogItemDetailPresented(string itemName, string source)
        {
            AnalyticsManager.Instance.SendEvent("item_detail_presented", new Dictionary<string, object>
            {
                {"name", itemName},
                { "game_version", BundleConsts.BUNDLE_VERSION },
                {"source", source},
                {
                    "level",
                    ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber
                }
            }, AnalyticsType.Infinario);
        }

        /// <summary>
        /// Besides sending the event, stores placeFrom so that a later LogFacebookLogin can report
        /// where the connection started.
        /// </summary>
        public void LogFacebookConnectPresented(string placeFrom)
        {
            _fbConnectSource = placeFrom;
            AnalyticsManager.Instance.SendEvent("facebook_connection_presented", new Dictionary<string, object>
            {
                {
                    "level_number",
                    ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber
                },
                {"place_from", placeFrom },
                { "game_version", BundleConsts.BUNDLE_VERSION }
            }, AnalyticsType.Infinario);
        }

        /// <summary>
        /// Uses the level being played if there is one and otherwise falls back to the last
        /// location level. The location is whatever LogFacebookConnectPresented stored last.
        /// </summary>
        public void LogFacebookLogin(string fbId)
        {
            int currentLevel;

            if (LevelController.Instance.CurrentLevel == null)
            {
                currentLevel = ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber;
            }
            else
            {
                currentLevel = LevelController.Instance.CurrentLevel.LevelNumber;
            }

            AnalyticsManager.Instance.SendEvent("login_facebook", new Dictionary<string, object>
            {
                {"current_energy", EnergyController.Instance.AnalyticsEnergy},
                {"location", _fbConnectSource},
                {"coins", ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value},
                {
                    "current_level", currentLevel
                },
                {"fb_id", fbId},
                { "game_version", BundleConsts.BUNDLE_VERSION }
            }, AnalyticsType.Infinario);
        }

        /// <summary>
        /// Joins the ids with ", ": ["a", "b", "c"] gives "a, b, c", and a single id gives that id
        /// alone. An empty list gives an empty string with friend_amount 0. A null list throws at
        /// Count.
        /// </summary>
        public void LogInviteFriends(List<string> friendIds)
        {
            string friendIdsStr = string.Empty;
            if (friendIds.Count > 0)
            {
                friendIdsStr = friendIds[0];
                for (int i = 1; i < friendIds.Count; i++)
                {
                    friendIdsStr = string.Format("{0}, {1}", friendIdsStr, friendIds[i]);
                }
            }

            AnalyticsManager.Instance.SendEvent("invited_friend", new Dictionary<string, object>
            {
                {
                    "level_number",
                    ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber
                },
                {"friend_ID", friendIdsStr},
                {"friend_amount", friendIds.Count}
            }, AnalyticsType.Infinario);
        }

        /// <summary>
        /// Joins the ids the same way as LogInviteFriends. The result goes under sent_to, and no
        /// count or game_version is added.
        /// </summary>
        public void LogAskedForResources(string type, List<string> friendIds)
        {
            string friendIdsStr = string.Empty;
            if (friendIds.Count > 0)
            {
                friendIdsStr = friendIds[0];
                for (int i = 1; i < friendIds.Count; i++)
                {
                    friendIdsStr = string.Format("{0}, {1}", friendIdsStr, friendIds[i]);
                }
            }

            AnalyticsManager.Instance.SendEvent("asked_for_resources", new Dictionary<string, object>
            {
                {
                    "level_number",
                    ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber
                },
                {"type", type},
                {"sent_to", friendIdsStr}
            }, AnalyticsType.Infinario);
        }

        /// <summary>
        /// Takes one friend id per call, under sent_to. LogResourceReceived mirrors it with
        /// received_from.
        /// </summary>
        public void LogResourceSent(string type, string friendId)
        {
            AnalyticsManager.Instance.SendEvent("resources_sent", new Dictionary<string, object>
            {
                {
                    "level_number",
                    ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber
                },
                {"type", type},
                {"sent_to", friendId},
                { "game_version", BundleConsts.BUNDLE_VERSION }
            }, AnalyticsType.Infinario);
        }

        public void LogResourceReceived(string type, string friendId)
        {
            AnalyticsManager.Instance.SendEvent("resources_received", new Dictionary<string, object>
            {
                {
                    "level_number",
                    ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber
                },
                {"type", type},
                {"received_from", friendId},
                { "game_version", BundleConsts.BUNDLE_VERSION }
            }, AnalyticsType.Infinario);
        }

        /// <summary>
        /// Carries only the last location level and the game version.
        /// </summary>
        public void LogReviewPresented()
        {
            AnalyticsManager.Instance.SendEvent("review_presented", new Dictionary<string, object>
            {
                {
                    "level_number",
                    ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber
                },
                { "game_version", BundleConsts.BUNDLE_VERSION }
            }, AnalyticsType.Infinario);
        }

        public void LogFacebookSharing(string location)
        {
            int maxOpenedLevelNumber = ProfileController.Instance.Current.GetProgress().GetLastLevelProgress().LevelNumber;
            // Outside a level, the last reached level is used, as in LogFacebookLogin. The sent
            // level is the highest opened level, and the current level only goes to the debug log.
            int currentLevel = (LevelController.Instance.CurrentLevel == null)
                ? ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber
                : LevelController.Instance.CurrentLevel.LevelNumber;

            // The format puts currentLevel at index 2 and maxOpenedLevelNumber at index 1, so the
            // printed order differs from the argument order.
            Debug.LogFormat("[AnalyticsController] LogFacebookSharing - OK, location - {0}, currentLevel: {2}, maxOpenedLevelNumber: {1}", location, maxOpenedLevelNumber, currentLevel);

            AnalyticsManager.Instance.SendEvent("share_fb", new Dictionary<string, object>
            {
                {"location", location},
                {"level_number", maxOpenedLevelNumber}
            }, AnalyticsType.Infinario);
        }

        /// <summary>
        /// Carries only the game version; no level is attached.
        /// </summary>
        public void LogReviewSubmitted()
        {
            AnalyticsManager.Instance.SendEvent("review_submitted", new Dictionary<string, object>
            {
                { "game_version", BundleConsts.BUNDLE_VERSION }
            }, AnalyticsType.Infinario);
        }

        /// <summary>
        /// One call writes a local log line and sends two events. banner_presented goes to
        /// Infinario with the level and the network. ad_watched goes to Appsflyer, and its keys
        /// Ad_type and Network are capitalised.
        /// </summary>
        public void LogBannerPresented(string type, string network)
        {
            _logger.LogFormat(this, "LogBannerPresented({0});", type);
            var dict = new Dictionary<string, object>
            {
                {"type", type},
                {"level_number", ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber},
                { "game_version", BundleConsts.BUNDLE_VERSION },
                {"network", network },
            };

            AnalyticsManager.Instance.SendEvent("banner_presented", dict, AnalyticsType.Infinario);
            
            AnalyticsManager.Instance.SendEvent("ad_watched",
                new Dictionary<string, object>()
                {
                    {"Ad_type", type},
                    {"Network", network},
                }, AnalyticsType.Appsflyer);
                
        }

        /// <summary>
        /// Has no network parameter and sends no Appsflyer event, unlike LogBannerPresented.
        /// </summary>
        public void LogBannerClicked(string type)
        {
            _logger.LogFormat(this, "LogBannerClicked({0});", type);
            var dict = new Dictionary<string, object>
            {
                {"type", type},
                {"level_number", ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber},
                { "game_version", BundleConsts.BUNDLE_VERSION }
            };

            AnalyticsManager.Instance.SendEvent("banner_clicked", dict, AnalyticsType.Infinario);
        }

        /// <summary>
        /// Must be called before LogRewardedAdPresented for the location to be filled; the value is
        /// not cleared after use.
        /// </summary>
        public void SetRewardVideoSource(string source)
        {
            _rewardVideoSource = source;
        }

        /// <summary>
        /// Sends rewarded_ad_presented to Infinario and a copy to Inga, then ad_watched to
        /// Appsflyer with the same key spelling as LogBannerPresented. is_meta_level is read at
        /// call time.
        /// </summary>
        public void LogRewardedAdPresented(string type, string network)
        {
            _logger.LogFormat(this, "LogRewardedAdPresented({0});", type);
            var dict = new Dictionary<string, object>
            {
                {"type", type},
                {
                    "level_number",
                    ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber
                },
                {"game_version", BundleConsts.BUNDLE_VERSION},
                {"location", _rewardVideoSource},
                {"is_meta_level", MetaGameController.Instance.IsMetaGameActive }
            };

            AnalyticsManager.Instance.SendEvent("rewarded_ad_presented", dict, AnalyticsType.Infinario);
            var dictInga = new Dictionary<string, object>(dict);
            AnalyticsManager.Instance.SendEvent("rewarded_ad_presented", dictInga, AnalyticsType.Inga);

            AnalyticsManager.Instance.SendEvent("ad_watched", new Dictionary<string, object>()
            {
                {"Ad_type", type},
                {"Network", network},
            }, AnalyticsType.Appsflyer);
        }

        /// <summary>
        /// When the message is omitted, the default parameter value is sent under error_popup.
        /// </summary>
        public void LogErrorPopupDisplayed(string message = "")
        {
            AnalyticsManager.Instance.SendEvent("error_popup", new Dictionary<string, object>
            {
                {"error_popup", message}
            }, AnalyticsType.Infinario);
        }

        /// <summary>
        /// Pairs with LogWindowClosing by window name; neither event includes a level.
        /// </summary>
        public void LogWindowOpening(string windowName)
        {
            AnalyticsManager.Instance.SendEvent("window_opening", new Dictionary<string, object>
            {
                {"window_name", windowName},
                { "game_version", BundleConsts.BUNDLE_VERSION }
            }, AnalyticsType.Infinario);
        }

        /// <summary>
        /// closeType passes through unchanged next to the window name.
        /// </summary>
        public void LogWindowClosing(string windowName, string closeType)
        {
            AnalyticsManager.Instance.SendEvent("window_closing", new Dictionary<string, object>
            {
                {"window_name", windowName},
                {"close_type", closeType},
                { "game_version", BundleConsts.BUNDLE_VERSION }
            }, AnalyticsType.Infinario);
        }

        /// <summary>
        /// Every value is a string, including duration. When omitted, progress falls back to
        /// "undefined" and description to its default parameter value.
        /// </summary>
        public void LogContentPackLoaded(string packId, string duration, string result, string progress = "undefined", string description = "")
        {
            AnalyticsManager.Instance.SendEvent("content_pack_loaded", new Dictionary<string, object>
            {
                { "packId", packId },
                { "duration", duration },
                { "result", result },
                { "progress", progress },
                { "description", description },
            }, AnalyticsType.Infinario);
        }

        /// <summary>
        /// Sends only the last location level.
        /// </summary>
        public void LogRandomboxVisit()
        {
            AnalyticsManager.Instance.SendEvent("randombox_visit", new Dictionary<string, object>
            {
                {"level_number", ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber}
            }, AnalyticsType.Infinario);
        }

        /// <summary>
        /// After sending randombox_opened, counts openings in PlayerPrefs under
        /// lucky_box_display_count and stops counting at 2.
        /// </summary>
        public void LogRandomboxOpened(string item)
        {
            AnalyticsManager.Instance.SendEvent("randombox_opened", new Dictionary<string, object>
            {
                {"item", item},
                {"level_number", ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber}
            }, AnalyticsType.Infinario);

            // A missing key counts as 0. On the first open the count goes from 0 to 1 and is
            // stored. On the second open it goes from 1 to 2, lucky_box_second_opening is sent
            // with count "2", and 2 is stored. Later opens read 2 and skip the block, so they
            // neither send nor write.
            int displayCount = PlayerPrefs.HasKey("lucky_box_display_count")
                ? PlayerPrefs.GetInt("lucky_box_display_count")
                : 0;
            if (displayCount < 2)
            {
                displayCount++;
                if (displayCount == 2)
                {
                    AnalyticsManager.Instance.SendEvent("lucky_box_second_opening", new Dictionary<string, object>
                    {
                        {"count", displayCount.ToString("D")}
                    }, AnalyticsType.Appsflyer);
                }

                PlayerPrefs.SetInt("lucky_box_display_count", displayCount);
            }
        }

        /// <summary>
        /// step arrives zero-based and is sent one-based, so step 0 is sent as 1. status is always
        /// "finished".
        /// </summary>
        public void LogTutorial(int step, string stepName, int levelNumber)
        {
            AnalyticsManager.Instance.SendEvent("tutorial", new Dictionary<string, object>
            {
                {"status", "finished"},
                {"step", step + 1},
                {"level_number", levelNumber},
                {"step_name", stepName},
                { "game_version", BundleConsts.BUNDLE_VERSION }
            }, AnalyticsType.Infinario);
        }

        /// <summary>
        /// The three BaseReward arguments supply only their AnalyticInfoNumberReward for the
        /// balance and amount keys. The formatted keys resolve to type_1, type_2, amount_1 and
        /// amount_2.
        /// </summary>
        public void LogDailyBonus(string prizeType, string type1, string type2, int amount1, int amount2,
            bool doubleBonus, int consecutiveDays, BaseReward rewardAmount, BaseReward rewardBefore,
            BaseReward rewardAfter)
        {
            AnalyticsManager.Instance.SendEvent("daily_bonus", new Dictionary<string, object>
            {
                {"balance_after", rewardAfter.AnalyticInfoNumberReward},
                {"balance_before", rewardBefore.AnalyticInfoNumberReward},
                {"item_amount", rewardAmount.AnalyticInfoNumberReward},
                {"prize_type", prizeType},
                {string.Format("{0}{1}", "type", "_1"), type1},
                {string.Format("{0}{1}", "type", "_2"), type2},
                {string.Format("{0}{1}", "amount", "_1"), amount1},
                {string.Format("{0}{1}", "amount", "_2"), amount2},
                {"double_bonus", doubleBonus},
                {"consecutive_days", consecutiveDays}
            }, AnalyticsType.Infinario);

            // A doubled bonus also sends daily_bonus_double_reward to Appsflyer, with only the
            // prize type.
            if (doubleBonus)
            {
                AnalyticsManager.Instance.SendEvent("daily_bonus_double_reward", new Dictionary<string, object>
                {
                    {"prizeType", prizeType}
                }, AnalyticsType.Appsflyer);
            }
        }

        /// <summary>
        /// Returns default(DateTime) until LogLevelStarted has run once.
        /// </summary>
        public DateTime GetLevelStartedTime()
        {
            return _levelStartTime;
        }

        /// <summary>
        /// Starts the timer read by LogLevelAttemptEvent, then sends level_start to Infinario and a
        /// copy to Inga. LevelController.Instance.CurrentLevel must be set before the call, because
        /// its number, goal and ball count are read without a null check.
        /// </summary>
        public void LogLevelStarted(string cause, int gameFieldBirdsCountStart, int movesLevelStart)
        {
            _levelStartTime = DateTime.Now;
            var currentLevel = LevelController.Instance.CurrentLevel;

            var dict = new Dictionary<string, object>
            {
                {"level_number", currentLevel.LevelNumber},
                {
                    "number_of_energy",
                    EnergyController.Instance.AnalyticsEnergy
                }, // Всегда должем логрировать актуальное ЦЕЕЕЕЕЕЛОЕ количество энергии

                {"birds_total", gameFieldBirdsCountStart}, // Всего шаров на уровне в начале
                {"moves_total", movesLevelStart}, // Всего ударов на уровне в начале

                {"coins", ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value},

                // Дополнительные параметры для разбивки
                { "game_version", BundleConsts.BUNDLE_VERSION },
                { "session_number", PlayerPrefs.GetInt("total_sessions", 0) },
                { "cause", cause },
                { "objective_type", currentLevel.Goal.ToString() },
                { "objective_goal", currentLevel.GoalElementsCount },
                { "passed_before", currentLevel.LevelNumber < ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber },
                { "moves", currentLevel.BallsCount },
                { "balance_stars", CalcProgress() },
                { "actual_stars", CalcProgress() }
            };

            // Appends one entry for each value of GameBoostType, PowerUpType and PermanentType,
            // keyed by the enum name. Dictionary.Add throws on a duplicate key, so no enum name
            // may equal a key already in dict or a name from another of these enums.
            AddBoostsTo(dict);
            AddPowerUpsTo(dict);
            AddPermanentsTo(dict);

            AnalyticsManager.Instance.SendEvent("level_start", dict, AnalyticsType.Infinario);
            var dictInga = new Dictionary<string, object>(dict);
            AnalyticsManager.Instance.SendEvent("level_start", dictInga, AnalyticsType.Inga);
        }


        /// <summary>
        /// Rewards are flattened into numbered keys starting at 1. Two rewards give reward_type1,
        /// reward_amount1, reward_type2 and reward_amount2, and an empty list adds none.
        /// </summary>
        public void AchievementCompleted(string achievementType, int achievementLevel, List<BaseReward> rewards,
            int globalCount)
        {
            var dict = new Dictionary<string, object>
            {
                {"type", achievementType},
                {"achievement_level", achievementLevel},
                {
                    "level_number",
                    ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber
                },
                {"global_count", globalCount},
                {"coins", ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value},
                {
                    "current_energy",
                    EnergyController.Instance.AnalyticsEnergy
                } // Всегда должем логрировать актуальное ЦЕЕЕЕЕЕЛОЕ количество энергии
            };

            var i = 1;
            foreach (var reward in rewards)
            {
                dict.Add(string.Format("{0}{1}", "reward_type", i), reward.type);
                dict.Add(string.Format("{0}{1}", "reward_amount", i), reward.number);
                i++;
            }
          

            AnalyticsManager.Instance.SendEvent("achievement_completed", dict, AnalyticsType.Infinario);
        }

        /// <summary>
        /// Uses the same numbered reward keys as AchievementCompleted, plus location.
        /// </summary>
        public void AchievementRewarded(string achievementType, int achievementLevel, List<BaseReward> rewards,
            int globalCount, string location)
        {
            var dict = new Dictionary<string, object>
            {
                {"type", achievementType},
                {"achievement_level", achievementLevel},
                {
                    "level_number",
                    ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber
                },
                {"global_count", globalCount},
                {"coins", ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value},
                {
                    "current_energy",
                    EnergyController.Instance.AnalyticsEnergy
                }, // Всегда должем логрировать актуальное ЦЕЕЕЕЕЕЛОЕ количество энергии
                { "location", location }
            };

            var i = 1;
            foreach (var reward in rewards)
            {
                dict.Add(string.Format("{0}{1}", "reward_type", i), reward.type);
                dict.Add(string.Format("{0}{1}", "reward_amount", i), reward.number);
                i++;
            }

            AnalyticsManager.Instance.SendEvent("achievement_rewarded", dict, AnalyticsType.Infinario);

            // Case-sensitive match: only the exact type "Explosive" at achievement level 1 also
            // sends explosive_achievement_complete to Appsflyer.
            if(achievementType.Equals("Explosive") && achievementLevel == 1)
            {
                AnalyticsManager.Instance.SendEvent("explosive_achievement_complete", new Dictionary<string, object>()
                {
                    {"AchievementType",achievementType},
                }, AnalyticsType.Appsflyer);
            }
        }

        /// <summary>
        /// globalCount, rewardRemaining and location pass through unchanged. Coins and energy are
        /// read at call time.
        /// </summary>
        public void AchievementOpen(int globalCount, int rewardRemaining, string location)
        {
            AnalyticsManager.Instance.SendEvent("achievement_open", new Dictionary<string, object>()
            {
                {"global_count", globalCount},
                {"reward_remaining", rewardRemaining},
                {
                    "level_number",
                    ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber
                },
                {"location", location},
                {"coins", ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value},
                {
                    "current_energy",
                    EnergyController.Instance.AnalyticsEnergy
                } // Всегда должем логрировать актуальное ЦЕЕЕЕЕЕЛОЕ количество энергии
            }, AnalyticsType.Infinario);
        }

        /// <summary>
        /// The names "music" and "sound" are routed to a change event and return early, so those
        /// two never produce button_click. Matching is exact and case-sensitive.
        /// </summary>
        public void LogButtonClick(string btnVame)
        {
            if (IsItSoundMusicButton(btnVame))
            {
                bool itIsMusic = btnVame.Equals("music");
                LogButtonClickAdditionalEvent(itIsMusic);
                return;
            }

            AnalyticsManager.Instance.SendEvent("button_click", new Dictionary<string, object>
            {
                {"name", btnVame}
            }, AnalyticsType.Infinario);
        }

        /// <summary>
        /// Uses plain string Equals, so a null name throws here before any event is sent.
        /// </summary>
        private bool IsItSoundMusicButton(string btnName)
        {
            var music = "music";
            var sound = "sound";
            return btnName.Equals(music) || btnName.Equals(sound);
        }

        /// <summary>
        /// Sends music_change or sound_change with the last location level. The current value of
        /// the matching setting goes under on, whatever type the settings component stores for it.
        /// </summary>
        private void LogButtonClickAdditionalEvent(bool itIsMusic)
        {
            int level = ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber;
            string evenType = (itIsMusic) ? "music_change" : "sound_change";
            PlayerSettingsComponent playerSettings =
                ProfileController.Instance.Current.Settings;
            object settingValue = (itIsMusic)
                ? playerSettings.GetPlayerSettings("music")
                : playerSettings.GetPlayerSettings("sound");

            AnalyticsManager.Instance.SendEvent(evenType, new Dictionary<string, object>
            {
                {"level", level},
                {"on", settingValue},
            }, AnalyticsType.Infinario);
        }

        /// <summary>
        /// Builds a full attribute snapshot and hands it to UpdateInfinarioAttributes. It does
        /// nothing when no profile is loaded.
        /// </summary>
        private void UpdateAttributes()
        {
            if (ProfileController.Instance.Current != null)
            {
                // total_progress is the location count times 60. total_duration is the number of
                // seconds since the AnalyticsManager session started, and last_session uses the
                // dd.MM.yyyy format. The music and sound settings are cast to bool and tutorial to
                // string, so a stored value of another type throws InvalidCastException. Boost,
                // power-up and permanent entries are appended afterwards, as in LogLevelStarted.
                var progressDict = new Dictionary<string, object>
                {
                    { "level", ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber },
                    { "current_progress", CalcProgress() },
                    { "total_progress", LocationDataBase.Instance.LocationsDatas.Count * 60 },
                    { "coins", ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value },
                    { "total_soft_purchases", PlayerPrefs.GetInt("total_soft_purchases", 0) },
                    { "energy", EnergyController.Instance.AnalyticsEnergy },
                    { "unlimited_energy", PermanentController.Instance.IsActive(PermanentType.UnlimLives) },
                    { "total_money", PlayerPrefs.GetFloat("total_money") },
                    { "total_hard_purchases", PlayerPrefs.GetInt("total_hard_purchases") },
                    { "total_sessions", PlayerPrefs.GetInt("total_sessions", 0) },
                    { "last_session", DateTime.Now.ToString("dd.MM.yyyy") },
                    { "total_days", PlayerPrefs.GetInt("total_days", 0) },
                    { "total_duration", (( DateTime.Now - AnalyticsManager.Instance.GetSessionStarted()).TotalSeconds)},
                    { "total_fails", PlayerPrefs.GetInt("total_fails") },
                    // Дополнительные параметры для разбивки
                    { "game_version", BundleConsts.BUNDLE_VERSION },
                    { "music_mute", (bool) ProfileController.Instance.Current.Settings.GetPlayerSettings("music") },
                    { "sound_mute", (bool) ProfileController.Instance.Current.Settings.GetPlayerSettings("sound") },
                    { "tutorial_mode", (string) ProfileController.Instance.Current.Settings.GetPlayerSettings("tutorial") }
                };

                AddBoostsTo(progressDict);
                AddPowerUpsTo(progressDict);
                AddPermanentsTo(progressDict);

                AnalyticsManager.Instance.UpdateInfinarioAttributes(progressDict);
            }
        }

        /// <summary>
        /// Refreshes the attributes only when pause is true, that is when the app is paused, not
        /// when it resumes.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                UpdateAttributes();
            }
        }

        /// <summary>
        /// Sends a final attribute snapshot when the app quits.
        /// </summary>
        private void OnApplicationQuit()
        {
            UpdateAttributes();
        }

        /// <summary>
        /// Reads each boost count from the current profile, so Current must be non-null.
        /// </summary>
        private void AddBoostsTo(Dictionary<string, object> dict)
        {
            foreach (GameBoostType boostType in Enum.GetValues(typeof(GameBoostType)))
            {
                dict.Add(boostType.ToString(), ProfileController.Instance.Current.Boosts.GetBoostCount(boostType));
            }
        }

        private void AddPowerUpsTo(Dictionary<string, object> dict)
        {
            foreach (PowerUpType powerUpType in Enum.GetValues(typeof(PowerUpType)))
            {
                dict.Add(powerUpType.ToString(), ProfileController.Instance.Current.PowerUps.GetPowerUpCount(powerUpType));
            }
        }

        /// <summary>
        /// Permanents are logged as active flags rather than counts.
        /// </summary>
        private void AddPermanentsTo(Dictionary<string, object> dict)
        {
            foreach (PermanentType permType in Enum.GetValues(typeof(PermanentType)))
            {
                dict.Add(permType.ToString(), PermanentController.Instance.IsActive(permType));
            }
        }

        /// <summary>
        /// Total stars from LocationDataBase. Used for current_progress and for both star keys in
        /// the level events.
        /// </summary>
        private int CalcProgress()
        {
            return LocationDataBase.Instance.TotalStars();
        }


        /// <summary>
        /// Sends metagame_start only while the LogMetagameStart PlayerPrefs key is absent. The key
        /// is written before the send, so a later call returns early even if sending failed. The
        /// metagame id is a fixed literal.
        /// </summary>
        public void LogMetagameStart(int levelNumber)
        {
            if (PlayerPrefs.HasKey("LogMetagameStart"))
            {
                return;
            }

            var dict = new Dictionary<string, object>
            {
                { "metagame_id", "Easter_Day_20_03_18" },
                { "level_number", levelNumber }
                
            };

            PlayerPrefs.SetInt("LogMetagameStart", 1);
            SendEvent("metagame_start", dict);
        }

        /// <summary>
        /// Sends to Infinario first. Then, if the log filter allows, it writes a readable copy. For
        /// an id x with the single pair level_number 5, the text is "x: {level_number: 5;  }",
        /// because each pair ends with "; " and the closing adds " }".
        /// </summary>
        private void SendEvent(string id, Dictionary<string, object> logParams)
        {
            AnalyticsManager.Instance.SendEvent(id, logParams, AnalyticsType.Infinario);

            if (_logFilter.CanSendLog(this))
            {
                string logStr = id + ": {";
                foreach (KeyValuePair<string, object> pair in logParams)
                {
                    logStr += pair.Key + ": " + pair.Value + "; ";
                }

                logStr += " }";
                _logger.LogFormat(this, "LogInfinarioEvent({0});", logStr);
            }
        }

        /// <summary>
        /// Resolves each shop item id through the shop's current container and skips ids it cannot
        /// find. It collects their rewards and sums their dollar prices. The reward infos are
        /// joined with commas and no spaces, as in "a,b,c", and items priced 2 and 3 give the price
        /// string "5". If no id resolves, the item list is empty and the price is "0".
        /// </summary>
        public void LogShowOffer(string nameOffers, List<string> idShopItems)
        {
            var rewards = new List<BaseReward>();
            string itemRewards = string.Empty;
			float price = 0;
            foreach (string idItem in idShopItems)
            {
                IShopItem shopItem = ShopManager.Instance.CurrentContainer.GetItemById(idItem);
                if(shopItem == null)
				{
					continue;
				}
                // Every reward of the item's reward is added, so a bundle contributes several
                // entries.
                rewards.AddRange(shopItem.Reward.Rewards);
				price += shopItem.ShopItemInfo.CostDollars;
            }

            // The flag puts a comma before every reward after the first.
            bool isFirstRewardGiven = false;
            foreach (var reward in rewards )
            {
                itemRewards = itemRewards + ((isFirstRewardGiven)?",":string.Empty) + reward.AnalyticInfoReward;
                isFirstRewardGiven = true;
            }
            LogShowOffer(nameOffers, itemRewards, price.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// price is already a string, so its ToString returns the same text.
        /// </summary>
        private void LogShowOffer(string nameOffers, string itemOffers, string price)
        {
            var dict = new Dictionary<string, object>()
            {
                { "name", nameOffers },
                { "item", itemOffers },
                { "price", price.ToString() },
            };

            AnalyticsManager.Instance.SendEvent("special_offer", dict, AnalyticsType.Infinario);
        }

        /// <summary>
        /// first_session is the FirstLaunch flag from the common gameplay settings at call time.
        /// </summary>
        public void LogInitalLoading(string stepId, int stepNumber)
        {
            var dict = new Dictionary<string, object>()
            {
                { "step_name", stepId },
                { "step_number", stepNumber },
                { "first_session", BubbleBirds5.Settings.GameplaySettings.Common.FirstLaunch }
            };

            AnalyticsManager.Instance.SendEvent("inital_loading", dict, AnalyticsType.Infinario);
        }

        /// <summary>
        /// Sent under the event name rewarded_ad_requested. The location is the caller's argument,
        /// not _rewardVideoSource.
        /// </summary>
        public void LogBeforeStartVideoAds(string location)
        {
            var dict = new Dictionary<string, object>
            {
                { "location", location },
                {
                    "level_number",
                    ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber
                },
                { "game_version", BundleConsts.BUNDLE_VERSION }
            };

            AnalyticsManager.Instance.SendEvent("rewarded_ad_requested", dict, AnalyticsType.Infinario);
        }

        /// <summary>
        /// This method and the collection and bonus location methods below take the level number
        /// from the caller instead of reading the profile, and they add no game_version.
        /// </summary>
        public void CollectionCompleted(int levelNumber, string collectionId, string techParams)
        {
            AnalyticsManager.Instance.SendEvent("collection_completed", new Dictionary<string, object>
            {
                {"level_number", levelNumber},
                {"collection_id", collectionId},
                {"tech_params", techParams}
            }, AnalyticsType.Infinario);
        }

        public void CollectionRewarded(int levelNumber, string collectionId, string techParams)
        {
            AnalyticsManager.Instance.SendEvent("collection_rewarded", new Dictionary<string, object>
            {
                {"level_number", levelNumber},
                {"collection_id", collectionId},
                {"tech_params", techParams}
            }, AnalyticsType.Infinario);
        }

        /// <summary>
        /// source, method, itemType and collectionType pass through unchanged.
        /// </summary>
        public void CollectionItemReceived(int levelNumber, string source, string method, string itemType, string collectionType)
        {
            AnalyticsManager.Instance.SendEvent("collection_item_received", new Dictionary<string, object>
            {
                {"level_number", levelNumber},
                {"source", source},
                {"method", method},
                {"item_type", itemType},
                {"collection_type", collectionType}
            }, AnalyticsType.Infinario);
        }

        public void CollectionItemSpent(int levelNumber, string itemType, string collectionType)
        {
            AnalyticsManager.Instance.SendEvent("collection_item_spent", new Dictionary<string, object>
            {
                {"level_number", levelNumber},
                {"item_type", itemType},
                {"collection_type", collectionType}
            }, AnalyticsType.Infinario);
        }

        public void BonusLocationPresented(int levelNumber)
        {
            AnalyticsManager.Instance.SendEvent("bonus_location_presented", new Dictionary<string, object>
            {
                {"level_number", levelNumber}
            }, AnalyticsType.Infinario);
        }

        public void BonusLocationOpened(int levelNumber, string source)
        {
            AnalyticsManager.Instance.SendEvent("bonus_location_opened", new Dictionary<string, object>
            {
                {"level_number", levelNumber},
                {"source", source}
            }, AnalyticsType.Infinario);
        }

        public void BonusLocationRewardReceived(int levelNumber)
        {
            AnalyticsManager.Instance.SendEvent("bonus_location_reward_received", new Dictionary<string, object>
            {
                {"level_number", levelNumber}
            }, AnalyticsType.Infinario);
        }

        /// <summary>
        /// isPassed is sent as given, next to the level number.
        /// </summary>
        public void BonusLocationFinished(int levelNumber, bool isPassed)
        {
            AnalyticsManager.Instance.SendEvent("bonus_location_finished", new Dictionary<string, object>
            {
                {"level_number", levelNumber},
                {"is_passed", isPassed}
            }, AnalyticsType.Infinario);
        }

        /// <summary>
        /// Only boss levels get past the first check: Goal is compared as a string with the name of
        /// LevelGoal.Boss. BossCompleteAf then decides through IsNeedSendEvent. When it allows the
        /// event, its id and data go to Appsflyer first, and its own SendEvent is called
        /// afterwards.
        /// </summary>
        public void LogBossLevelCompleteEvent(LevelResultData levelResultData)
        {
            bool isBoss = levelResultData.Goal.Equals(LevelGoal.Boss.ToString());
            if (!isBoss)
            {
                return;
            }

            BossCompleteAf bossCompleteAF = BossCompleteAf.Create(levelResultData);
            if (!bossCompleteAF.IsNeedSendEvent)
            {
                return;
            }

            Dictionary<string, object> dict = bossCompleteAF.GetEventData();
            AnalyticsManager.Instance.SendEvent(bossCompleteAF.GetEventID(), dict, AnalyticsType.Appsflyer);
            bossCompleteAF.SendEvent();
        }
    }
}
