/*
 * Static lookup tables map between the collection enums, their string ids used in JSON, and the
 * reward types used by reward and shop code. Three lists, for groups, collections and items, are
 * filled once in the static constructor. Each extension method then does a linear Find over one of
 * them. String lookups ignore case by the current culture's rules. Unknown inputs map to the none
 * member, an empty string or false, and only the item-to-reward conversion logs an error.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Logger;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Collections.Logic.Converter
{
    /// <summary>
    /// One row of the item table, holding the item enum, its reward type and its JSON string.
    /// </summary>
    public class ConvertItemData
    {
        public CollectionItemType Id;
        public string IdStr = string.Empty;
        public TypeReward TypeReward;

        public ConvertItemData( CollectionItemType id, TypeReward typeReward, string idStr )
        {
            Id = id;
            IdStr = idStr;
            TypeReward = typeReward;
        }
    }

    /// <summary>
    /// One row of the collection table; each collection also has its own reward type.
    /// </summary>
    public class ConvertCollectionData
    {
        public CollectionsType Id;
        public string IdStr = string.Empty;
        public TypeReward TypeReward;

        public ConvertCollectionData( CollectionsType id, string idStr, TypeReward typeReward )
        {
            Id = id;
            IdStr = idStr;
            TypeReward = typeReward;
        }
    }
    
    /// <summary>
    /// One row of the group table; groups have no reward type.
    /// </summary>
    public class ConvertGroupData
    {
        public CollectionsGroup Id;
        public string IdStr = string.Empty;
        
        public ConvertGroupData( CollectionsGroup id, string idStr )
        {
            Id = id;
            IdStr = idStr;
        }
    }
    
    public static class CollectionConverter
    {
        #region Initial data

        /// <summary>
        /// Runs before the first use of any member, so the tables are always ready for the
        /// extension methods. Every key is unique within its table, so Find's first-match rule
        /// never has to choose between rows.
        /// </summary>
        static CollectionConverter()
        {
            ConvertGroupsData = new List<ConvertGroupData>
            {
                new ConvertGroupData( CollectionsGroup.levels, "levels" ),
                new ConvertGroupData( CollectionsGroup.luckyBox, "luckyBox" ),
                new ConvertGroupData( CollectionsGroup.daily, "daily" ),
            };
            
            ConvertCollectionsData = new List<ConvertCollectionData>()
            {
                new ConvertCollectionData( CollectionsType.fruit, "fruit", TypeReward.fruitCollection ),
                new ConvertCollectionData( CollectionsType.mechanics, "mechanics", TypeReward.mechanicsCollection ),
                new ConvertCollectionData( CollectionsType.kitchen, "kitchen", TypeReward.kitchenCollection ),
                new ConvertCollectionData( CollectionsType.holiday, "holiday", TypeReward.holidayCollection ),
                new ConvertCollectionData( CollectionsType.rare, "rare", TypeReward.rareCollection ),
            };
            
            ConvertItemsData = new List<ConvertItemData>
            {
                new ConvertItemData( CollectionItemType.apple, TypeReward.apple, "apple" ),
                new ConvertItemData( CollectionItemType.banana, TypeReward.banana, "banana" ),
                new ConvertItemData( CollectionItemType.kiwi, TypeReward.kiwi, "kiwi" ),
                new ConvertItemData( CollectionItemType.blueberry, TypeReward.blueberry, "blueberry" ),
                new ConvertItemData( CollectionItemType.orange, TypeReward.orange, "orange" ),
                new ConvertItemData( CollectionItemType.nut, TypeReward.nut, "nut" ),
                new ConvertItemData( CollectionItemType.bolt, TypeReward.bolt, "bolt" ),
                new ConvertItemData( CollectionItemType.screwdriver, TypeReward.screwdriver, "screwdriver" ),
                new ConvertItemData( CollectionItemType.pliers, TypeReward.pliers, "pliers" ),
                new ConvertItemData( CollectionItemType.gloves, TypeReward.gloves, "gloves" ),
                new ConvertItemData( CollectionItemType.fork, TypeReward.fork, "fork" ),
                new ConvertItemData( CollectionItemType.spoon, TypeReward.spoon, "spoon" ),
                new ConvertItemData( CollectionItemType.salt, TypeReward.salt, "salt" ),
                new ConvertItemData( CollectionItemType.potholder, TypeReward.potholder, "potholder" ),
                new ConvertItemData( CollectionItemType.sandwich, TypeReward.sandwich, "sandwich" ),
                new ConvertItemData( CollectionItemType.candy, TypeReward.candy, "candy" ),
                new ConvertItemData( CollectionItemType.champagne, TypeReward.champagne, "champagne" ),
                new ConvertItemData( CollectionItemType.cake, TypeReward.cake, "cake" ),
                new ConvertItemData( CollectionItemType.bow, TypeReward.bow, "bow" ),
                new ConvertItemData( CollectionItemType.candle, TypeReward.candle, "candle" ),
                new ConvertItemData( CollectionItemType.goldcoin, TypeReward.goldcoin, "goldcoin" ),
                new ConvertItemData( CollectionItemType.book, TypeReward.book, "book" ),
                new ConvertItemData( CollectionItemType.magnifier, TypeReward.magnifier, "magnifier" ),
                new ConvertItemData( CollectionItemType.watch, TypeReward.watch, "watch" ),
                new ConvertItemData( CollectionItemType.bracelet, TypeReward.bracelet, "bracelet" ),
			};
		}

        #endregion

        #region Private data

        /// <summary>
        /// Assigned only in the static constructor. Readonly fixes the list references, and nothing
        /// here changes the list contents.
        /// </summary>
        private static readonly List<ConvertItemData> ConvertItemsData;
        private static readonly List<ConvertCollectionData> ConvertCollectionsData;
        private static readonly List<ConvertGroupData> ConvertGroupsData;
        #endregion

        #region Public methods
		
        /// <summary>
        /// "Apple" and "APPLE" both give apple, while "pear" or a null string gives none.
        /// </summary>
        public static CollectionItemType ToCollectionItemType(this string strId) 
        {
            var data = ConvertItemsData.Find(x => x.IdStr.Equals(strId, StringComparison.CurrentCultureIgnoreCase));
            return data == null ? CollectionItemType.none : data.Id;
        }
		
        /// <summary>
        /// The same string lookup as above, but it returns the reward type, so "kiwi" gives
        /// TypeReward.kiwi.
        /// </summary>
        public static TypeReward ToRewardType(this string strId) 
        {
            var data = ConvertItemsData.Find( x => x.IdStr.Equals( strId, StringComparison.CurrentCultureIgnoreCase ) );
            return data == null ? TypeReward.none : data.TypeReward;
        }

        /// <summary>
        /// This is the only conversion that logs when nothing matches, for example when called on
        /// none.
        /// </summary>
        public static TypeReward ToRewardType( this CollectionItemType id )
        {
            var data = ConvertItemsData.Find( x => x.Id == id );
            if ( data != null )
            {
                return data.TypeReward;
            }

            var logger = PermanentSingleton<LoggerController>.Instance.Logger;
            logger.LogError( nameof(CollectionConverter), null, $"Error conver {id} to TypeReward!" );

            return TypeReward.none;
        }

        /// <summary>
        /// kitchen gives kitchenCollection; a type missing from the table gives none.
        /// </summary>
        public static TypeReward ToRewardType( this CollectionsType id )
        {
            var data = ConvertCollectionsData.Find( x => x.Id == id );
            return data == null ? TypeReward.none : data.TypeReward;
        }

        /// <summary>
        /// The inverse of the string-to-item lookup; none gives an empty string.
        /// </summary>
        public static string ToStr( this CollectionItemType id )
        {
            var data = ConvertItemsData.Find( x => x.Id == id );
            return data == null ? string.Empty : data.IdStr;
        }

        /// <summary>
        /// "daily" and "Daily" both give daily; unknown names give none.
        /// </summary>
        public static CollectionsGroup ToCollectionGroup( this string strGroupId )
        {
            var data = ConvertGroupsData.Find( x => x.IdStr.Equals( strGroupId, StringComparison.CurrentCultureIgnoreCase ) );
            return data == null ? CollectionsGroup.none : data.Id;
        }

        public static string ToStr( this CollectionsGroup strGroupId )
        {
            var data = ConvertGroupsData.Find( x => x.Id == strGroupId );
            return data == null ? string.Empty : data.IdStr;
        }
        
        /// <summary>
        /// "rare" gives rare; unknown names give none.
        /// </summary>
        public static CollectionsType ToCollectionType( this string strGroupId )
        {
            var data = ConvertCollectionsData.Find( x => x.IdStr.Equals( strGroupId, StringComparison.CurrentCultureIgnoreCase ) );
            return data == null ? CollectionsType.none : data.Id;
        }
        
        /// <summary>
        /// fruitCollection gives fruit, while per-item reward types such as apple give none.
        /// </summary>
        public static CollectionsType ToCollectionType( this TypeReward typeReward )
        {
            var data = ConvertCollectionsData.Find( x => x.TypeReward == typeReward );
            return data == null ? CollectionsType.none : data.Id;
        }

        public static string ToStr( this CollectionsType strGroupId )
        {
            var data = ConvertCollectionsData.Find( x => x.Id == strGroupId );
            return data == null ? string.Empty : data.IdStr;
        }

        /// <summary>
        /// True only for per-item reward types; collection reward types such as rareCollection give
        /// false.
        /// </summary>
        public static bool IsCollectionItem( this TypeReward id )
        {
            var data = ConvertItemsData.Find( x => x.TypeReward == id) ;
            return data != null;
        }
        
        /// <summary>
        /// TypeReward.apple gives apple; collection reward types give none.
        /// </summary>
        public static CollectionItemType ToCollectionItemType( this TypeReward type)
        {
            var data = ConvertItemsData.Find( x => x.TypeReward == type );
            return data == null ? CollectionItemType.none : data.Id;
        }

        #endregion
    }
}
