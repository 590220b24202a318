using System;
using UnityEngine;

namespace CalveVel.Analitycs
{
    public static class EventConsts
    {
        #region Analytics event ids

        public const string NetworkAwailable = "is_network_available";
        public const string FirstSession = "first_session";
        public const string TryHardPurchase = "try_hard_purchase";
        public const string HardPurchase = "hard_purchase";
        public const string HardPurchaseFailure = "hard_purchase_failure";
        public const string SoftPurchase = "soft_purchase";
        public const string StoreOpened = "store_opened";
        public const string CurrencyTypeHard = "hard";
        public const string CurrencyTypeSoft = "soft";
        public const string NotEnoughScreenPresented = "not_enough_screen_presented";
        public const string DailyBonus = "daily_bonus";
        public const string BalanceAfter = "balance_after";
        public const string BalanceBefore = "balance_before";
        public const string ItemAdd = "item_amount";
        public const string ABTestStart = "ab_test_start";
        public const string AverageAimingTime = "average_aim_time";
        public const string AverageGoodAimingDistance = "average_good_aim_distance";
        public const string AverageBadAimingDistance = "average_bad_aim_distance";
        public const string RicochetShotsCount = "ricochet_shots_count";
        public const string LevelStart = "level_start";
        public const string LevelEnd = "level_end";
        public const string LevelPresented = "level_presented";
        public const string Tutorial = "tutorial";
        public const string ItemUsed = "item_used";
        public const string ItemDetailPresented = "item_detail_presented";
        public const string Moves = "moves";
        public const string ErrorPopupDisplayed = "error_popup";
        public const string FacebookConnectionPresented = "facebook_connection_presented";
        public const string LoginFacebook = "login_facebook";
        public const string InvitedFriend = "invited_friend";
        public const string AskedForResources = "asked_for_resources";
        public const string ResourcesSent = "resources_sent";
        public const string ResourcesReceived = "resources_received";
        public const string SharingFB = "share_fb";
        public const string ReviewPresented = "review_presented";
        public const string ReviewClicked = "review_clicked";
        public const string ReviewSubmitted = "review_submitted";
        public const string BannerPresented = "banner_presented";
        public const string BannerClicked = "banner_clicked";
        public const string RewardedAdPresented = "rewarded_ad_presented";
        public const string IsClicked = "is_clicked";
        public const string ContentPackLoaded = "content_pack_loaded";
        public const string AppsflyerId = "appsflyer_id";
        public const string AppsflyerInstall = "appsflyer_install";
        public const string RewardedAdRequested = "rewarded_ad_requested";
        public const string InitalLoading = "inital_loading";
        public const string StepNumber = "step_number";

        #endregion Analytics event ids

        #region AppsFlyer parametrs

        public const string Platfrom = "platfrom";
        public const string Country = "country";
        public const string FacebookId = "facebook_id";
        public const string Email = "email";
        public const string FirsName = "first_name";
        public const string LastName = "last_name";
        public const string Gender = "gender";
        public const string Age = "age";
        public const string AdvertiserName = "advertiser_name";
        public const string AdvertiserId = "advertiser_id";
        public const string InstallGameVersion = "install_game_version";
        public const string GameVersion = "game_version";
        public const string OSJailbroke = "os_jailbroke";
        public const string DeviceType = "device_type";
        public const string DeviceBrand = "device_brand";
        public const string DeviceModel = "device_model";
        public const string DeviceOS = "device_os";
        public const string RegistrationDate = "registration_date";
        public const string MusicMute = "music_mute";
        public const string SoundMute = "sound_mute";
        public const string TutorialMode = "tutorial_mode";
        public const string Test = "test";
        public const string Level = "level";
        public const string CurrentProgress = "current_progress";
        public const string TotalProgress = "total_progress";
        public const string Coins = "coins";
        public const string Stars = "stars";
        public const string ActualStars = "actual_stars";
        public const string BalanceStars = "balance_stars";
        public const string StarsBefore = "stars_before";
        public const string TotalSoftPurchases = "total_soft_purchases";
        public const string Energy = "energy";
        public const string UnlimitedEnergy = "unlimited_energy";
        public const string TotalMoney = "total_money";
        public const string TotalHardPurchases = "total_hard_purchases";
        public const string StartSession = "start_session";
        public const string StopSession = "stop_session";
        public const string TotalSessions = "total_sessions";
        public const string TotalDays = "total_days";
        public const string LastSession = "last_session";
        public const string TotalDuration = "total_duration";
        public const string TotalFails = "total_fails";
        public const string CoinsBalanceAfter = "coins_balance_after";
        public const string CoinsBalanceBefore = "coins_balance_before";
        public const string AmountOfCoins = "amount_of_coins";
        public const string LevelNumber = "level_number";
        public const string Location = "location";
        public const string Name = "name";
        public const string NumberOfEnergy = "number_of_energy";
        public const string PaymentSystem = "payment_system";
        public const string Receipt = "receipt";
        public const string ProductId = "product_id";
        public const string PurchaseToken = "purchase_token";
        public const string Price = "price";
        public const string ItemTag = "item_tag";
        public const string SessionNumber = "session_number";
        public const string IsValidate = "isPurchaseValidate";
        public const string PurchaseFailureReason = "failureReason";
        public const string Cost = "cost";
        public const string Type = "type";
        public const string AppsFlyerType = "Ad_type";
        public const string CoinsSpent = "coins_spent";
        public const string AmountBought = "amount_bought";
        public const string ItemBought = "item_bought";
        public const string RewardedAdPresent = "Rewarded";

        public static string GetPaymentSystem()
        {
#if UNITY_ANDROID
            return "Google Play Store";
#elif UNITY_IOS
			return "Apple Store";
#endif
            return string.Empty;
        }

        #endregion AppsFlyer parametrs

        #region Events parameters 

        public const string Source = "source";
        public const string Currency = "currency";
        public const string Amount = "amount";
        public const string Cause = "cause";
        public const string ObjectiveType = "objective_type";
        public const string ObjectiveGoal = "objective_goal";
        public const string PassedBefore = "passed_before";
        public const string TimeOnLevel = "time_on_level";
        public const string Result = "result";
        public const string ObjectivesRemaining = "objectives_remaining";
        public const string SocloseFactor = "soclose_factor";
        public const string BoostsUsed = "boosts_used";
        public const string CurrentEnergy = "current_energy";
        public const string RewardOfCoins = "reward_of_coins";
        public const string Score = "score";
        public const string Rank = "rank";
        public const string AcsWorked = "acs_worked";
        public const string ExtraMovesBought = "extra_moves_bought";
        public const string ExtraMovesAds = "extra_moves_ads";
        public const string ExtraMovesCoins = "extra_moves_coins";
        public const string NumberAdsProlongations = "number_ads_prolongations";
        public const string TotalNumberProlongations = "number_prolongations";
        public const string Status = "status";
        public const string Item = "item";
        public const string ButtonClick = "button_click";
        public const string Step = "step";
        public const string StepName = "step_name";
        public const string ItemType = "item_type";
        public const string MovesLeft = "moves_left";
        public const string BirdsLeft = "birds_left";
        public const string BirdsTotal = "birds_total";
        public const string MovesBought = "moves_bought";
        public const string MovesTotal = "moves_total";
        public const string NumberInPlayerBank = "number_in_player_bank";
        public const string ObjectivesLeft = "objectives_left";
        public const string PlaceFrom = "place_from";
        public const string FbId = "fb_id";
        public const string CurrentLevel = "current_level";
        public const string FriendID = "friend_ID";
        public const string FriendAmount = "friend_amount";
        public const string SentTo = "sent_to";
        public const string ReceivedFrom = "received_from";
        public const string PackId = "packId";
        public const string Duration = "duration";
        public const string Progress = "progress";
        public const string Description = "description";
        public const string PrizeType = "prize_type";
        public const string PrizeAmount = "prize_amount";
        public const string DailyBonusDoubleReward = "daily_bonus_double_reward";
        public const string DoubleBonus = "double_bonus";
        public const string ConsecutiveDays = "consecutive_days";
        public const string EggNumber = "egg_number";
        public const string AfAchievementUnlocked = "af_achievement_unlocked";
        public const string AchievementOpen = "achievement_open";
        public const string GlobalCount = "global_count";
        public const string RewardRemaining = "reward_remaining";
        public const string AchievementCompleted = "achievement_completed";
        public const string AchievementLevel = "achievement_level";
        public const string RewardType = "reward_type";
        public const string RewardAmount = "reward_amount";
        public const string RandomboxVisit = "randombox_visit";
        public const string RandomboxOpened = "randombox_opened";
        public const string ExplosiveAchievementComplete = "explosive_achievement_complete";
        public const string LuckyBoxSecondOpen = "lucky_box_second_opening";
        public const string AchievementRewarded = "achievement_rewarded";
        public const string Network = "network";
        public const string AppsFlyerNetwork = "Network";
        public const string MetagameId = "metagame_id";
        public const string MetagameStart = "metagame_start";
        public const string MetagameEnd = "metagame_end";
        public const string MetagamePrize = "metagame_prize";
        public const string MetagameTutorial = "metagame_tutorial";
        public const string MetaLevelPresented = "meta_level_presented";
        public const string MetagameLevelStart = "metagame_level_start";
        public const string MetagameLevelEnd = "metagame_level_end";
        public const string MetagameQuestStart = "metagame_quest_started";
        public const string MetagameQuestComplete = "metagame_quest_completed";
        public const string MetagameQuestName = "metagame_quest_name";
        public const string MetagameQuestId = "metagame_quest_id";
        public const string MetagameQuestGoal = "metagame_quest_goal";
        public const string MetagameInventoryChange = "metagame_inventory_change";
        public const string MetagameItemType = "metagame_item_type";
        public const string MetagameItemDelta = "metagame_item_delta";
        public const string MetagameLocationEnter = "metagame_location_enter";
        public const string MetagameLocationExit = "metagame_location_exit";
        public const string MetagameEndReasonText = "reason";
        #endregion Events parameters

        #region Complex parameters classes

        public static class CurrencyBalanceEvent
        {
            public const string ID = "currency_balance_event";
            public const string Currency = "currency";
            public const string Balance = "balance";
            public const string Amount = "amount";
            public const string Source = "source";
            public const string LevelNumber = "level_number";
            public const string NumberOfCoins = "number_of_coins";
            public const string NumberOfEnergy = "number_of_energy";
            public const string GameVersion = "game_version";

            #region Enumerations

            public enum BalanceType
            {
                expense,
                income
            };

            public enum CurrencyType
            {
                coin,
                energy,
                soft,
                hard,
                bonusItems
            };

            public enum SourceType
            {
                rewarded_ad,
                level_complete,
                purchase,
                task,
                level_start
            };

            #endregion
        }

        public static class FBSharingLocation
        {
            public const string MetaGame = "meta_game";
            public const string ChallengeWindow = "challenge_window";
            public const string LevelEnd = "level_end";
        }

        public static class AdditionalSoftPurchaseParameters
        {
            public const string IsMetaLevel = "is_meta_level";
            public const string MetaLevelNumber = "meta_level_number";
        }

        public static class ButtonClickEvent
        {
            public const string MusicChange = "music_change";
            public const string SoundChange = "sound_change";
            public const string LevelParams = "level";
            public const string OnParams = "on";
            public const string MusicButton = "music";
            public const string SoundButton = "sound";
        }

        public static class MapPurchaseLocation
        {
            public const string ID = "map_location";
            public const string Metagame = "metagame_map";
            public const string World = "main_map";
        }

        public static class MetagameBoxTapped
        {
            public const string ID = "box_tapped";
            public const string QuestNumber = "quest_number";
            public const string MaxLevelMeta = "max_level";
        }

        public static class MetagameEndReason
        {
            public const string Timeout = "timeout";
            public const string Finished = "finished";
        }

        public static class MetagameInventoryChangeParameters
        {
            public const string Expense = "expence";
            public const string Income = "income";
        }

        public static class MetagamePrizeEvent
        {
            public const string ID = "metagame_prize";
            public const string PrizeNumber = "prize_number";
        }

        public static class Offers
        {
            public const string Special_offer = "special_offer";
            public const string Name_offer = "name";
            public const string Item_offer = "item";
        }

        public static class TimeManager
        {
            public const string eventHackTime = "HackTime";
            public const string currentTime = "currentTime";
            public const string prevTime = "prevTime";
        }

        #endregion Complex parameters classes
    }
}
