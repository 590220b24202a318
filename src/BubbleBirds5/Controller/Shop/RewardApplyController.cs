/*
 * Turns reward type names and enum values into one reward enum, reports how much of each reward
 * the player holds, and credits rewards to the places that keep them: gold coins through the
 * reward controller, rubies in PlayerPrefs, power-ups through a zero-cost game purchase,
 * permanents through the permanent controller, inventory counts on the profile and collection
 * items through the collections controller. ApplyRewards is the single entry point behind every
 * ApplyReward overload; it first snapshots current counts and reports a UI event, then stores each
 * reward and reports a per-item event. Init must run before GetTypeReward or GetNameIconForReward,
 * since both read static lookup tables that only Init fills. The CONVERT region maps between the
 * reward enum and the power-up, inventory and permanent enums.
 */
using BubbleBirds5.Collections.Logic;
using BubbleBirds5.Collections.Logic.Converter;
using BubbleBirds5.Controller.Permanents;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Profile;
using static BubbleBirds5.GlobalEvents.GE_Rewards;
using BubbleBirds5.Model.Boosts;
using BubbleBirds5.Model.Permanents;
using BubbleBirds5.Model.PowerUps;
using BubbleBirds5.TimerItems.Logic;
using I2.Loc;
using Assets.Scripts.Chests;
using Assets.Scripts.EventNotificationSystem;
using CalveVel.Model.GamePurchases;
using System;
using Model.Rewards;
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Controller.Reward;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.Rewards;

namespace BubbleBirds5.Controller.Shop
{
    /// <summary>
    /// Singleton that owns the static name and icon tables and routes each reward type to its
    /// storage.
    /// </summary>
    public class RewardApplyController : PermanentSingleton<RewardApplyController>
    {
        /// <summary>
        /// Lowercase reward names to reward types, filled by InitRewardType; being static, it is
        /// shared by every instance and survives a second Init only because that method clears it
        /// first.
        /// </summary>
        private static Dictionary<string, TypeReward> dictTypeAward = new Dictionary<string, TypeReward>();
        /// <summary>
        /// Reward type to icon name, filled by InitRewardIcon; it holds more types than the name
        /// table, such as Birdbundle, ManyCoins and SuperPrize.
        /// </summary>
        private static Dictionary<TypeReward, string> dictIconForAward = new Dictionary<TypeReward, string>();

        /// <summary>
        /// Lookup is case-insensitive because the input is lowered and every key is lowercase. A
        /// null type throws on ToLower. Other names are read as collection items (apple, nut...);
        /// unknown names, and names with no entry such as rubys or superprize, give TypeReward.none.
        /// </summary>
        public TypeReward GetTypeReward(string type)
        {
            type = type.ToLower();
            if (dictTypeAward.ContainsKey(type))
                return dictTypeAward[type];
            // Names missing from the table fall through to the collection-item parser, so "coins"
            // hits the table while a collection name goes to ToRewardType.
            return type.ToRewardType();
        }

        /// <summary>
        /// Returns the amount the player holds now, read from the store that ApplyRewards writes
        /// for that type; Coins, SuperPrize and ManyCoins all read the same gold-coin balance, and
        /// permanents or unknown types that are not collection items return 0.
        /// </summary>
        public int GetCurrentNumberReward(TypeReward type)
        {
            switch (type)
            {
                case TypeReward.Coins:
                case TypeReward.SuperPrize:
                case TypeReward.ManyCoins:
                    // The currency value is cast to int, so any fractional part is dropped.
                    return (int)PermanentSingleton<ProfileController>.Instance.Current.Currency.GetCurrency("goldCoins").Value;
                case TypeReward.Rubys:
                    return Rubies;
                case TypeReward.Bomb:
                case TypeReward.Rainbow:
                case TypeReward.Fire:
                    // Only the three power-up types reach ConvertPowerUp here, which matters
                    // because that converter maps every other type to Bomb.
                    return PermanentSingleton<ProfileController>.Instance.Current.PowerUps.GetPowerUpCount(ConvertPowerUp(type));
                case TypeReward.InventorySprout:
                case TypeReward.InventoryCocoa:
                case TypeReward.InventoryWater:
                case TypeReward.InventoryHammer:
                case TypeReward.InventoryLumber:
                case TypeReward.InventoryBerries:
                case TypeReward.InventoryEasterEgg:
                    return PermanentSingleton<ProfileController>.Instance.Current.Inventory.GetItem(ConvertRewardToInventory(type)).Count;
            }
            // Collection items are checked after the switch, so any type handled above never
            // reaches the collections controller.
            if (type.IsCollectionItem())
                return PermanentSingleton<CollectionsController>.Instance.RewardController.GetItemsCount(type.ToCollectionItemType());
            return 0;
        }

        /// <summary>
        /// Same count as the one-argument overload, and also copies the remaining time of the
        /// matching timer item into timer; when no timer item is found, timer keeps the value the
        /// caller passed in.
        /// </summary>
        public int GetCurrentNumberReward(TypeReward type, ref TimeSpan timer)
        {
            string permanentId = string.Empty;
            TimerItem timerItem = null;
            // For non-permanent types permanentId stays empty, and the lookup then runs with an
            // empty id.
            if (PermanentController.Instance.IsPermanent(type))
                permanentId = PermanentController.Instance.ConvertToPermanent(type).ToString();
            timerItem = TimerItemsController.Instance.GetTimerItem(permanentId);
            if (timerItem != null)
                timer = timerItem.RemaingTime;
            return GetCurrentNumberReward(type);

        }

        /// <summary>
        /// Returns an empty string for types without an icon entry, including every collection
        /// item, and for all types before Init has run.
        /// </summary>
        public string GetNameIconForReward(TypeReward type)
        {
            if (dictIconForAward.ContainsKey(type))
                return dictIconForAward[type];
            return string.Empty;
        }

        /// <summary>
        /// Localized display name for a reward; Rubys, collection items and any other type not
        /// listed return an empty string rather than a key.
        /// </summary>
        public static string GetNameReward(TypeReward type)
        {
            switch (type)
            {
                case TypeReward.PermanentAim: return ScriptLocalization.Get("Shop/fullaim_shortDesc");
                case TypeReward.PermanentBird: return ScriptLocalization.Get("Permanent/SuperBird");
                case TypeReward.PermanentLives: return ScriptLocalization.Get("Permanent/UnlimLives");
                case TypeReward.PermanentNoAds: return ScriptLocalization.Get("Permanent/NoAds");
                // All three coin-like types share one localized label.
                case TypeReward.Coins:
                case TypeReward.SuperPrize:
                case TypeReward.ManyCoins:
                    return ScriptLocalization.Get("Shop/Special_pack_coins");
                case TypeReward.Bomb: return ScriptLocalization.Get("PowerUp/Bomb");
                case TypeReward.Fire: return ScriptLocalization.Get("PowerUp/Fire");
                case TypeReward.Rainbow: return ScriptLocalization.Get("PowerUp/Rainbow");
                case TypeReward.InventorySprout: return ScriptLocalization.Get("Inventory/Sprout");
                case TypeReward.InventoryCocoa: return ScriptLocalization.Get("Inventory/Cocoa");
                case TypeReward.InventoryWater: return ScriptLocalization.Get("Inventory/Water");
                case TypeReward.InventoryHammer: return ScriptLocalization.Get("Inventory/Hammer");
                case TypeReward.InventoryLumber: return ScriptLocalization.Get("Inventory/Lumber");
                case TypeReward.InventoryBerries: return ScriptLocalization.Get("Inventory/Berries");
                case TypeReward.InventoryEasterEgg: return ScriptLocalization.Get("Inventory/EasterEgg");
            }
            return string.Empty;
        }

        //--------------------
        #region INIT
        //--------------------

        public override void Init()
        {
            // Both tables are filled before base.Init, so they are ready before the base
            // initialization continues.
            InitRewardType();
            InitRewardIcon();
            base.Init();
        }

        //--------------------
        #endregion
        //--------------------

        //--------------------
        #region APPLY
        //--------------------

        public void ApplyReward(TypeReward type, TimeSpan timer, InfoApplyReward info = null)
        {
            // Each single-reward overload wraps its reward in a one-item list so every path goes
            // through ApplyRewards.
            List<BaseReward> rewards = new List<BaseReward>();
            rewards.Add(new BaseReward(type, timer));
            ApplyRewards(rewards, info);
        }

        /// <summary>
        /// Builds the reward from a count rather than a timer; ApplyPermanent then takes the timed
        /// branch only when the reward's timer is above zero.
        /// </summary>
        public void ApplyReward(TypeReward type, int number, InfoApplyReward info = null)
        {
            List<BaseReward> rewards = new List<BaseReward>();
            rewards.Add(new BaseReward(type, number));
            ApplyRewards(rewards, info);
        }

        public void ApplyReward(BaseReward reward, InfoApplyReward info = null)
        {
            List<BaseReward> rewards = new List<BaseReward>();
            rewards.Add(reward);
            ApplyRewards(rewards, info);
        }

        /// <summary>
        /// A null list is ignored; an empty list still reports the UI event with no rewards and
        /// stores nothing.
        /// </summary>
        public void ApplyRewards(List<BaseReward> rewards, InfoApplyReward info = null)
        {
            if (rewards == null)
                return;
            // With no info both blocks run; LogicOnly clears isLogic, so only the storage block
            // runs, and VisualOnly clears isVisual, so only the UI event is reported.
            bool isLogic = info == null || info.CurrentMode != InfoApplyReward.ApplyMode.LogicOnly;
            bool isVisual = info == null || info.CurrentMode != InfoApplyReward.ApplyMode.VisualOnly;
            // The event block runs before storage, so beforeApplyNumberReward holds the counts as
            // they were before this call; for example, with 100 coins held and a 50-coin reward,
            // the entry for Coins is 100.
            if (isLogic)
            {
                ApplyRewardsUI eventApplyReward = new ApplyRewardsUI();
                eventApplyReward.rewards = rewards;
                for (int i = 0; i < rewards.Count; i++)
                {
                    TypeReward type = rewards[i].type;
                    // The indexer overwrites rather than adds, so a type listed twice gives one
                    // entry, and both reads return the same pre-apply count.
                    eventApplyReward.beforeApplyNumberReward[type] = GetCurrentNumberReward(type);
                }
                // Completion callback, title, description and the title flag are copied only when
                // info is given; otherwise the event keeps its own defaults.
                if (info != null)
                {
                    eventApplyReward.onEndUIApplyRewards = info.onCompleteApply;
                    eventApplyReward.title = info.title;
                    eventApplyReward.description = info.description;
                    eventApplyReward.info = info;
                    eventApplyReward.showNameRewardsToTitle = info.showNameRewardsToTitle;
                }
                // The event goes out with a null sender, unlike the per-item ApplyItem event,
                // which passes this.
                GEvents.Report(eventApplyReward, null);
            }
            if(isVisual)
            {
                // Rewards are stored in list order, and each store reports its own ApplyItem
                // event.
                foreach (var item in rewards)
                {
                    StorageApplyReward(item, info);
                }
			}
        }

        /// <summary>
        /// Ruby total kept in PlayerPrefs under its own key, read as 0 when the key is absent; each
        /// read and write goes straight to PlayerPrefs.
        /// </summary>
        private int Rubies
        {
            get => PlayerPrefs.GetInt("Quest_Rubies", 0);
            set => PlayerPrefs.SetInt("Quest_Rubies", value);
        }

        /// <summary>
        /// Dispatches one reward to its store by type, then reports ApplyItem for it whether or not
        /// any branch stored anything.
        /// </summary>
        private void StorageApplyReward(BaseReward reward, InfoApplyReward info)
        {
            TypeReward type = reward.type;
            switch (type)
            {
                case TypeReward.Coins:
                // SuperPrize is credited as plain gold coins, the same as Coins.
                case TypeReward.SuperPrize:
                    // The reward number is cast to int before crediting, so a fractional amount is
                    // dropped.
                    ApplyCurrency((int)reward.number, info);
                    break;
                case TypeReward.Rubys:
                    ApplyRuby((int)reward.number, info);
                    break;
                case TypeReward.Bomb:
                case TypeReward.Rainbow:
                case TypeReward.Fire:
                    ApplyPowerUp(reward.type, (int)reward.number, info);
                    break;
                case TypeReward.PermanentAim:
                case TypeReward.PermanentBird:
                case TypeReward.PermanentLives:
                case TypeReward.PermanentNoAds:
                    // Permanents read the timer from the reward, not its number.
                    ApplyPermanent(reward, info);
                    break;
                case TypeReward.InventorySprout:
                case TypeReward.InventoryCocoa:
                case TypeReward.InventoryWater:
                case TypeReward.InventoryHammer:
                case TypeReward.InventoryLumber:
                case TypeReward.InventoryBerries:
                case TypeReward.InventoryEasterEgg:
                    // Inventory rewards add straight to the profile item count.
                    ApplyInventory(reward, info);
					break;
                default:
                    // Collection items are kept in the profile's collections by the collections' reward controller.
                    if (type.IsCollectionItem())
                        PermanentSingleton<CollectionsController>.Instance.RewardController.AddItem(type.ToCollectionItemType(), reward.number, info == null ? string.Empty : info.place, info == null ? string.Empty : info.analyticMsg);
                    break;
            }

            // Reported for every reward, including types that no branch stored.
            ApplyItem eventApply = new ApplyItem();
            eventApply.item = reward;
            GEvents.Report(eventApply, this);
        }

        /// <summary>
        /// A timer above zero grants a temporary permanent for that span; a zero or negative timer
        /// grants it for good.
        /// </summary>
        private void ApplyPermanent(BaseReward reward, InfoApplyReward info)
        {
            if (reward.timer.TotalSeconds > 0)
                PermanentController.Instance.AddTemporaryPermanent(reward.type, reward.timer);
            else
                PermanentController.Instance.GivePermanent(reward.type);
        }

        /// <summary>
        /// Adds the number, cast to int, to the profile item found through
        /// ConvertRewardToInventory.
        /// </summary>
        private void ApplyInventory(BaseReward reward, InfoApplyReward info)
        {
            PermanentSingleton<ProfileController>.Instance.Current.Inventory.GetItem(ConvertRewardToInventory(reward.type)).Count += (int)reward.number;
        }

        private void ApplyBoost(GameBoostType type, int number, InfoApplyReward info)
        {
            IReward reward = new Model.Rewards.BoostReward(type, number);
            GamePurchaseBase purchase = new GamePurchaseBase(string.Format("boost {0}", type), reward, new CalveVel.Model.Currency.GameCurrency("goldCoins") { Value = 0 }) { Name = string.Format("boost {0}", type) };
            float cost = GetCurrentNumberReward(TypeReward.Coins);
            PermanentSingleton<GamePurchasesManager>.Instance.ApplyGamePurchase(purchase);
        }

        /// <summary>
        /// Power-ups are granted by building a game purchase that costs zero gold coins and carries
        /// a PowerUpReward, then applying it through the purchases manager; for example, 3 Fire
        /// becomes a purchase named "powerup Fire" giving 3 Fire.
        /// </summary>
        private void ApplyPowerUp(TypeReward type, int number, InfoApplyReward info)
        {
            PowerUpType powerUpType = ConvertPowerUp(type);
            IReward reward = new PowerUpReward(powerUpType, number);
            GamePurchaseBase purchase = new GamePurchaseBase(string.Format("powerup {0}", powerUpType), reward, new CalveVel.Model.Currency.GameCurrency("goldCoins") { Value = 0 }) { Name = string.Format("powerup {0}", powerUpType) };
            float cost = GetCurrentNumberReward(TypeReward.Coins);
            PermanentSingleton<GamePurchasesManager>.Instance.ApplyGamePurchase(purchase);
        }

        //--------------------
        #endregion
        //--------------------

        //--------------------
        #region CONVERT
        //--------------------

        public static TypeReward ConvertPowerUp(PowerUpType type)
        {
            // Power-up enum to reward type; any other value gives TypeReward.none.
            switch (type)
            {
                case PowerUpType.Bomb: return TypeReward.Bomb;
                case PowerUpType.Rainbow: return TypeReward.Rainbow;
                case PowerUpType.Fire: return TypeReward.Fire;
            }
            return TypeReward.none;
        }

		/// <summary>
		/// Inventory id to reward type; any id not listed, Undefined included, maps to
		/// InventorySprout.
		/// </summary>
		public static TypeReward ConvertInventoryToReward(MetaGameConsts.InventoryItemId type)
		{
			switch (type)
			{
				case MetaGameConsts.InventoryItemId.Sprout: return TypeReward.InventorySprout;
				case MetaGameConsts.InventoryItemId.Cocoa: return TypeReward.InventoryCocoa;
				case MetaGameConsts.InventoryItemId.Water: return TypeReward.InventoryWater;
				case MetaGameConsts.InventoryItemId.Hammer: return TypeReward.InventoryHammer;
				case MetaGameConsts.InventoryItemId.Lumber: return TypeReward.InventoryLumber;
				case MetaGameConsts.InventoryItemId.Berries: return TypeReward.InventoryBerries;
				case MetaGameConsts.InventoryItemId.EasterEgg: return TypeReward.InventoryEasterEgg;
				default: return TypeReward.InventorySprout;
			}
		}

		/// <summary>
		/// Reverse of ConvertInventoryToReward for the seven inventory rewards; every other type
		/// gives Undefined.
		/// </summary>
		private static MetaGameConsts.InventoryItemId ConvertRewardToInventory(TypeReward type)
		{
			switch (type)
			{
				case TypeReward.InventorySprout: return MetaGameConsts.InventoryItemId.Sprout;
				case TypeReward.InventoryCocoa: return MetaGameConsts.InventoryItemId.Cocoa;
				case TypeReward.InventoryWater: return MetaGameConsts.InventoryItemId.Water;
				case TypeReward.InventoryHammer: return MetaGameConsts.InventoryItemId.Hammer;
				case TypeReward.InventoryLumber: return MetaGameConsts.InventoryItemId.Lumber;
				case TypeReward.InventoryBerries: return MetaGameConsts.InventoryItemId.Berries;
				case TypeReward.InventoryEasterEgg: return MetaGameConsts.InventoryItemId.EasterEgg;
			}
			return MetaGameConsts.InventoryItemId.Undefined;
		}

		/// <summary>
		/// Reward type to power-up enum; every non-power-up type maps to Bomb, so callers pass only
		/// Bomb, Rainbow or Fire.
		/// </summary>
		public static PowerUpType ConvertPowerUp(TypeReward type)
        {
            switch (type)
            {
                case TypeReward.Bomb: return PowerUpType.Bomb;
                case TypeReward.Rainbow: return PowerUpType.Rainbow;
                case TypeReward.Fire: return PowerUpType.Fire;
            }
            return PowerUpType.Bomb;
        }

        /// <summary>
        /// Case-insensitive because the input is lowered; both "extendaimer" and "fullaim" map to
        /// the aim permanent, and a null string throws on ToLower.
        /// </summary>
        public static TypeReward ConvertPermanent(string typePermanent)
        {
            typePermanent = typePermanent.ToLower();
            switch (typePermanent)
            {
                case "extendaimer":
                case "fullaim": return TypeReward.PermanentAim;
                case "noads": return TypeReward.PermanentNoAds;
                case "superbird": return TypeReward.PermanentBird;
                case "unlimlives": return TypeReward.PermanentLives;
            }
            return TypeReward.none;
        }

        /// <summary>
        /// Permanent enum to reward type; any value not listed gives TypeReward.none.
        /// </summary>
        public static TypeReward ConvertPermanent(PermanentType type)
        {
            switch (type)
            {
                case PermanentType.ExtendAimer: return TypeReward.PermanentAim;
                case PermanentType.NoAds: return TypeReward.PermanentNoAds;
                case PermanentType.SuperBird: return TypeReward.PermanentBird;
                case PermanentType.UnlimLives: return TypeReward.PermanentLives;
            }
            return TypeReward.none;
        }

        //--------------------
        #endregion
        //--------------------

        //--------------------
        #region APPLY CURRENCY
        //--------------------

        private void ApplyCurrency(int number, InfoApplyReward info)
        {
            // Credits gold coins by wrapping the amount in a currency reward and handing it to the
            // reward controller with the default applier.
            CalveVel.Model.Currency.GameCurrency currency = new CalveVel.Model.Currency.GameCurrency("goldCoins") { Value = number };
            CurrencyReward rewardCrystals = CurrencyReward.Create(currency);
            RewardController.Instance.ApplyReward(RewardApplier.Default, rewardCrystals);
        }

        private void ApplyRuby(int number, InfoApplyReward info)
        {
            // The total is raised first, so the posted message carries the new total and the added
            // amount; for example, 10 stored plus 5 posts (15, 5).
            Rubies += number;
            ((IEventNotificationPoster)EventNotificationSystem.Global).Post<RubyChangeEventMessage>(this, new RubyChangeEventMessage(Rubies, number));
        }

        //--------------------
        #endregion
        //--------------------

        private void InitRewardType()
        {
            // Cleared first because Dictionary.Add throws on a duplicate key, which would happen
            // if Init ran twice.
            dictTypeAward.Clear();
            // Keys are lowercase because GetTypeReward lowers its input before the lookup; there
            // is no entry for rubys, supperprize, manycoins or birdbundle.
            dictTypeAward.Add("coins", TypeReward.Coins);
            dictTypeAward.Add("bomb", TypeReward.Bomb);
            dictTypeAward.Add("rainbow", TypeReward.Rainbow);
            dictTypeAward.Add("fire", TypeReward.Fire);
            dictTypeAward.Add("permanentlives", TypeReward.PermanentLives);
            dictTypeAward.Add("permanentaim", TypeReward.PermanentAim);
            dictTypeAward.Add("permanentnoads", TypeReward.PermanentNoAds);
            dictTypeAward.Add("permanentbird", TypeReward.PermanentBird);
            dictTypeAward.Add("inventorysprout", TypeReward.InventorySprout);
            dictTypeAward.Add("inventorycocoa", TypeReward.InventoryCocoa);
            dictTypeAward.Add("inventorywater", TypeReward.InventoryWater);
            dictTypeAward.Add("inventoryhammer", TypeReward.InventoryHammer);
            dictTypeAward.Add("inventorylumber", TypeReward.InventoryLumber);
            dictTypeAward.Add("inventoryberries", TypeReward.InventoryBerries);
            dictTypeAward.Add("inventoryeasteregg", TypeReward.InventoryEasterEgg);
        }

        private void InitRewardIcon()
        {
            // Cleared for the same reason as the name table, so a repeated Init does not throw.
            dictIconForAward.Clear();
            dictIconForAward.Add(TypeReward.Coins, "coin");
            dictIconForAward.Add(TypeReward.ManyCoins, "coinPack3");
            dictIconForAward.Add(TypeReward.Bomb, "powerupBomb");
            dictIconForAward.Add(TypeReward.Rainbow, "powerupRainbow");
            dictIconForAward.Add(TypeReward.Fire, "powerupFire");
            dictIconForAward.Add(TypeReward.PermanentLives, "permanentUnlimLives");
            dictIconForAward.Add(TypeReward.PermanentAim, "permanentAim");
            dictIconForAward.Add(TypeReward.PermanentBird, "permanentSuperBird");
            dictIconForAward.Add(TypeReward.SuperPrize, "coinPack5");
            dictIconForAward.Add(TypeReward.PermanentNoAds, "permanentNoAds");
            dictIconForAward.Add(TypeReward.Birdbundle, "BirdBandle_prize");
            dictIconForAward.Add(TypeReward.InventorySprout, "sprout");
            dictIconForAward.Add(TypeReward.InventoryCocoa, "cocoa");
            dictIconForAward.Add(TypeReward.InventoryWater, "water");
            dictIconForAward.Add(TypeReward.InventoryHammer, "hammer");
            dictIconForAward.Add(TypeReward.InventoryLumber, "lumber");
            dictIconForAward.Add(TypeReward.InventoryBerries, "berries");
            dictIconForAward.Add(TypeReward.InventoryEasterEgg, "easteregg");
            dictIconForAward.Add(TypeReward.Rubys, "first_event_quest_icon");
        }

        /// <summary>
        /// Unity context-menu entry that adds 50 of each of the seven inventory items.
        /// </summary>
        [ContextMenu("AddTestInvenotry")]
        private void AddTestInvenotry()
        {
            InfoApplyReward info1 = new InfoApplyReward();
            // LogicOnly clears isLogic in ApplyRewards, so each call stores the items and reports
            // ApplyItem but sends no ApplyRewardsUI event.
            info1.CurrentMode = InfoApplyReward.ApplyMode.LogicOnly;
            this.ApplyReward(TypeReward.InventorySprout, 50, info1);

            InfoApplyReward info2 = new InfoApplyReward();
            info2.CurrentMode = InfoApplyReward.ApplyMode.LogicOnly;
            this.ApplyReward(TypeReward.InventoryCocoa, 50, info2);

            InfoApplyReward info3 = new InfoApplyReward();
            info3.CurrentMode = InfoApplyReward.ApplyMode.LogicOnly;
            this.ApplyReward(TypeReward.InventoryWater, 50, info3);

            InfoApplyReward info4 = new InfoApplyReward();
            info4.CurrentMode = InfoApplyReward.ApplyMode.LogicOnly;
            this.ApplyReward(TypeReward.InventoryHammer, 50, info4);

            InfoApplyReward info5 = new InfoApplyReward();
            info5.CurrentMode = InfoApplyReward.ApplyMode.LogicOnly;
            this.ApplyReward(TypeReward.InventoryLumber, 50, info5);

            InfoApplyReward info6 = new InfoApplyReward();
            info6.CurrentMode = InfoApplyReward.ApplyMode.LogicOnly;
            this.ApplyReward(TypeReward.InventoryBerries, 50, info6);

            InfoApplyReward info7 = new InfoApplyReward();
            info7.CurrentMode = InfoApplyReward.ApplyMode.LogicOnly;
            this.ApplyReward(TypeReward.InventoryEasterEgg, 50, info7);
        }
    }
}
