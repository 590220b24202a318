/*
 * Keeps one in-memory table that links each reward enum value to a text id and a localization key,
 * and offers extension methods that convert between reward values, text ids, power-up types and
 * inventory item ids. The static constructor fills the table once, before first use, in three
 * groups: common rewards, inventory items, then collections. Lookups scan the table in insertion
 * order and take the first match. Where several text ids share one reward value, the one added
 * first is what the reverse lookup returns. Counts and timers are not stored here but read from
 * the reward apply controller.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Model.PowerUps;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Controller.Shop
{

	/// <summary>
	/// Extension methods on TypeReward, string, PowerUpType and InventoryItemId, so callers write
	/// forms such as "bomb".ToRewardType() or TypeReward.Bomb.ToStr().
	/// </summary>
	public static class ShopConverter
	{
    	/// <summary>
    	/// Filled only by the static constructor and not changed afterwards. Entries are not unique
    	/// by Id, so every lookup by Id relies on List.Find returning the first match in insertion
    	/// order.
    	/// </summary>
    	private static readonly List<RewardData> RewardsData = new List<RewardData>();

		/// <summary>
		/// C# runs this once, before the first access to any member, so every method below sees the
		/// full table.
		/// </summary>
		static ShopConverter ()
		{
		    InitRewards();
		}

		/// <summary>
		/// The three groups share no Id and no text id, so their relative order affects no lookup;
		/// the order inside each group does matter.
		/// </summary>
		private static void InitRewards()
		{
		    InitCommonReward();
		    InitInventory();
            InitCollections();
		}

		/// <summary>
		/// Coins, ManyCoins and SuperPrize differ by id but share one localization key, so
		/// GetLocalizeName gives all three the same text.
		/// </summary>
		private static void InitCommonReward()
		{
            //Коины
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.Coins,
			                    StrId = "coins",
			                    KeyLocalize = "Shop/Special_pack_coins"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.ManyCoins,
			                    StrId = "manyCoins",
			                    KeyLocalize = "Shop/Special_pack_coins"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.SuperPrize,
			                    StrId = "superPrize",
			                    KeyLocalize = "Shop/Special_pack_coins"
			                });
            //Бусты
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.Bomb,
			                    StrId = "bomb",
			                    KeyLocalize = "PowerUp/Bomb"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.Rainbow,
			                    StrId = "rainbow",
			                    KeyLocalize = "PowerUp/Rainbow"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.Fire,
			                    StrId = "fire",
			                    KeyLocalize = "PowerUp/Fire"
			                });
			
			// PermanentLives is added twice, first as "permanentlives" and then as "unlimlives".
			// ToRewardType accepts both strings, but ToStr(TypeReward.PermanentLives) returns only
			// "permanentlives" because that entry comes first. Keep the text id meant for output
			// above its aliases.
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.PermanentLives,
			                    StrId = "permanentlives",
			                    KeyLocalize = "Permanent/UnlimLives"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.PermanentLives,
			                    StrId = "unlimlives",
			                    KeyLocalize = "Permanent/UnlimLives"
			                });

            // Three text ids map to PermanentAim: ToStr returns "permanentaim", while
            // "extendaimer" and "fullaim" only parse to it.
            RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.PermanentAim,
			                    StrId = "permanentaim",
			                    KeyLocalize = "Shop/fullaim_shortDesc"
			                });
            
            RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.PermanentAim,
			                    StrId = "extendaimer",
			                    KeyLocalize = "Shop/fullaim_shortDesc"
			                });

            RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.PermanentAim,
			                    StrId = "fullaim",
			                    KeyLocalize = "Shop/fullaim_shortDesc"
			                });

            // Same pattern: "permanentbird" is the text id returned for PermanentBird, and
            // "superbird" only parses to it.
            RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.PermanentBird,
			                    StrId = "permanentbird",
			                    KeyLocalize = "Permanent/SuperBird"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.PermanentBird,
			                    StrId = "superbird",
			                    KeyLocalize = "Permanent/SuperBird"
			                });
			
			// "permanentnoads" is the text id returned for PermanentNoAds, and "noads" only parses
			// to it.
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.PermanentNoAds,
			                    StrId = "permanentnoads",
			                    KeyLocalize = "Permanent/NoAds"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.PermanentNoAds,
			                    StrId = "noads",
			                    KeyLocalize = "Permanent/NoAds"
			                });
		    
            // Birdbundle and Rubys carry no localization key, so GetLocalizeName passes an empty
            // key to the localizer for them.
            RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.Birdbundle,
			                    StrId = "birdbundle",
			                    KeyLocalize = string.Empty
			                });
            
            RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.Rubys,
			                    StrId = "rubys",
			                    KeyLocalize = string.Empty
			                });
		}

		/// <summary>
		/// Inventory rewards use the enum name as both text id and localization key. Matching
		/// ignores case, so "inventorysprout" also maps to InventorySprout. These seven Ids pair
		/// one-to-one with the cases in ToRewardType(InventoryItemId) and ToInventoryType.
		/// </summary>
		private static void InitInventory()
		{
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.InventorySprout,
			                    StrId = "InventorySprout",
			                    KeyLocalize = "InventorySprout"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.InventoryCocoa,
			                    StrId = "InventoryCocoa",
			                    KeyLocalize = "InventoryCocoa"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.InventoryWater,
			                    StrId = "InventoryWater",
			                    KeyLocalize = "InventoryWater"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.InventoryHammer,
			                    StrId = "InventoryHammer",
			                    KeyLocalize = "InventoryHammer"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.InventoryLumber,
			                    StrId = "InventoryLumber",
			                    KeyLocalize = "InventoryLumber"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.InventoryBerries,
			                    StrId = "InventoryBerries",
			                    KeyLocalize = "InventoryBerries"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.InventoryEasterEgg,
			                    StrId = "InventoryEasterEgg",
			                    KeyLocalize = "InventoryEasterEgg"
			                });
		}

        /// <summary>
        /// Collection entries come in two kinds. The first are five category ids, fruitCollection
        /// through rareCollection, which are the only values IsCollection reports true for. The
        /// second are the single items after them, whose text id equals the last part of their key.
        /// </summary>
        private static void InitCollections()
        {
            // Category text ids drop the "Collection" part of the enum name, so "fruit" parses to
            // fruitCollection and ToStr(fruitCollection) returns "fruit".
            RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.fruitCollection,
			                    StrId = "fruit",
			                    KeyLocalize = "Collections/fruitCollectionTitle"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.mechanicsCollection,
			                    StrId = "mechanics",
			                    KeyLocalize = "Collections/mechanicsCollectionTitle"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.kitchenCollection,
			                    StrId = "kitchen",
			                    KeyLocalize = "Collections/kitchenCollectionTitle"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.holidayCollection,
			                    StrId = "holiday",
			                    KeyLocalize = "Collections/holidayCollectionTitle"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.rareCollection,
			                    StrId = "rare",
			                    KeyLocalize = "Collections/rareCollectionTitle"
			                });
			
			// Individual items: IsCollection returns false for each of them.
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.apple,
			                    StrId = "apple",
			                    KeyLocalize = "Collections/apple"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.banana,
			                    StrId = "banana",
			                    KeyLocalize = "Collections/banana"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.kiwi,
			                    StrId = "kiwi",
			                    KeyLocalize = "Collections/kiwi"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.blueberry,
			                    StrId = "blueberry",
			                    KeyLocalize = "Collections/blueberry"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.orange,
			                    StrId = "orange",
			                    KeyLocalize = "Collections/orange"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.nut,
			                    StrId = "nut",
			                    KeyLocalize = "Collections/nut"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.bolt,
			                    StrId = "bolt",
			                    KeyLocalize = "Collections/bolt"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.screwdriver,
			                    StrId = "screwdriver",
			                    KeyLocalize = "Collections/screwdriver"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.pliers,
			                    StrId = "pliers",
			                    KeyLocalize = "Collections/pliers"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.gloves,
			                    StrId = "gloves",
			                    KeyLocalize = "Collections/gloves"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.fork,
			                    StrId = "fork",
			                    KeyLocalize = "Collections/fork"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.spoon,
			                    StrId = "spoon",
			                    KeyLocalize = "Collections/spoon"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.salt,
			                    StrId = "salt",
			                    KeyLocalize = "Collections/salt"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.potholder,
			                    StrId = "potholder",
			                    KeyLocalize = "Collections/potholder"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.sandwich,
			                    StrId = "sandwich",
			                    KeyLocalize = "Collections/sandwich"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.candy,
			                    StrId = "candy",
			                    KeyLocalize = "Collections/candy"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.champagne,
			                    StrId = "champagne",
			                    KeyLocalize = "Collections/champagne"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.cake,
			                    StrId = "cake",
			                    KeyLocalize = "Collections/cake"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.bow,
			                    StrId = "bow",
			                    KeyLocalize = "Collections/bow"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.candle,
			                    StrId = "candle",
			                    KeyLocalize = "Collections/candle"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.goldcoin,
			                    StrId = "goldcoin",
			                    KeyLocalize = "Collections/goldcoin"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.book,
			                    StrId = "book",
			                    KeyLocalize = "Collections/book"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.magnifier,
			                    StrId = "magnifier",
			                    KeyLocalize = "Collections/magnifier"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.watch,
			                    StrId = "watch",
			                    KeyLocalize = "Collections/watch"
			                });
			
			RewardsData.Add(new RewardData
			                {
			                    Id = TypeReward.bracelet,
			                    StrId = "bracelet",
			                    KeyLocalize = "Collections/bracelet"
			                });
        }

		/// <summary>
		/// Takes the first entry with this id and returns the text I2 Localization gives for its
		/// key. An id missing from the table, such as TypeReward.none, returns an empty string
		/// without logging.
		/// </summary>
		public static string GetLocalizeName(this TypeReward id)
		{
		    RewardData find = RewardsData.Find(x => x.Id == id);
		    return find != null ? I2.Loc.ScriptLocalization.Get(find.KeyLocalize) : string.Empty;
		}

        /// <summary>
        /// Compares the text id case-insensitively against every StrId, so "UnlimLives" gives
        /// PermanentLives. An unknown or null string matches nothing, is logged as an error and
        /// yields TypeReward.none, so none doubles as the failure value.
        /// </summary>
        public static TypeReward ToRewardType(this string strId)
        {
			RewardData find = RewardsData.Find(x => x.StrId.Equals(strId, StringComparison.OrdinalIgnoreCase));
			if (find != null)
			{
			    return find.Id;
			}

			PermanentSingleton<Logger.LoggerController>.Instance.Logger.LogError("ShopConverter", null, string.Format("Error convert reward {0}", strId));
		    return TypeReward.none;
		}

        /// <summary>
        /// The table plays no part here: the current amount comes straight from the
        /// RewardApplyController singleton.
        /// </summary>
        public static int Number(this TypeReward id)
        {
            return PermanentSingleton<RewardApplyController>.Instance.GetCurrentNumberReward(id);
        }

        /// <summary>
        /// Uses the controller overload that writes a time through a ref argument. The timer starts
        /// at TimeSpan.Zero, so if the controller leaves it untouched the caller receives zero.
        /// </summary>
        public static TimeSpan Timer(this TypeReward id)
        {
            TimeSpan timer = TimeSpan.Zero;
            PermanentSingleton<RewardApplyController>.Instance.GetCurrentNumberReward(id, ref timer);
            return timer;
        }

		/// <summary>
		/// Reverse of ToRewardType(string): returns the first text id added for this reward, so an
		/// aliased reward gives its first-listed string, e.g. PermanentAim gives "permanentaim". A
		/// reward absent from the table is logged and returns an empty string.
		/// </summary>
		public static string ToStr(this TypeReward id)
		{
			RewardData find = RewardsData.Find(x => x.Id == id);
			if (find != null)
			{
			    return find.StrId;
			}

			PermanentSingleton<Logger.LoggerController>.Instance.Logger.LogError("ShopConverter", null, string.Format("Error get str id {0}", id));
		    return string.Empty;
		}

		/// <summary>
		/// Only the three power-ups that have a matching reward are mapped; any other PowerUpType
		/// becomes TypeReward.none.
		/// </summary>
		public static TypeReward ToRewardType(this PowerUpType type)
        {
            switch (type)
            {
			    case PowerUpType.Bomb: return TypeReward.Bomb;
			    case PowerUpType.Rainbow: return TypeReward.Rainbow;
			    case PowerUpType.Fire: return TypeReward.Fire;
            }
            
            return TypeReward.none;
        }

        /// <summary>
        /// Unlisted values, including Undefined, fall back to InventorySprout rather than none, so
        /// a round trip through ToInventoryType turns Undefined into Sprout.
        /// </summary>
        public static TypeReward ToRewardType(this MetaGameConsts.InventoryItemId type)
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
        /// Inverse of the method above for the seven inventory rewards. Every other reward gives
        /// InventoryItemId.Undefined, which tells inventory rewards apart from the rest.
        /// </summary>
        public static MetaGameConsts.InventoryItemId ToInventoryType(this TypeReward type)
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
			    default: return MetaGameConsts.InventoryItemId.Undefined;
		    }
        }

        /// <summary>
        /// Any reward other than Bomb, Rainbow or Fire, including none, returns PowerUpType.Bomb.
        /// The result alone cannot tell a real bomb from an unmapped reward.
        /// </summary>
        public static PowerUpType ToPowerUpType(this TypeReward type)
        {
		    switch (type)
		    {
			    case TypeReward.Bomb: return PowerUpType.Bomb;
			    case TypeReward.Rainbow: return PowerUpType.Rainbow;
			    case TypeReward.Fire: return PowerUpType.Fire;
			    default: return PowerUpType.Bomb;
		    }
        }

        /// <summary>
        /// True only for the five collection categories. Single items such as apple or bracelet
        /// return false, even though their localization keys sit under Collections/.
        /// </summary>
        public static bool IsCollection(this TypeReward type)
        {
		    switch (type)
		    {
			    case TypeReward.fruitCollection:
			    case TypeReward.mechanicsCollection:
			    case TypeReward.kitchenCollection:
			    case TypeReward.holidayCollection:
			    case TypeReward.rareCollection: return true;
			    default: return false;
		    }
        }
	}
}
