/*
 * Holds one collection read from a JSON object: its type id, its items with their rarities, and
 * its rewards. The collection stores no counts of its own. Its progress queries (found items,
 * complete sets, collected) ask the injected reward controller how many of each item the player
 * owns. ParseCollectionItems has to run before those queries mean anything, and it drops duplicate
 * item ids with a logged error.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Boomlagoon.JSON;
using BubbleBirds5.Collections.Logic.Converter;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Logger;
using CalveVel.Helpers.Singleton;
using Melteria.Logger.Logic.LogProvider;

namespace BubbleBirds5.Collections.Logic
{
	public class Collection : ICollection
	{
		private const string KEY_ID    = "id";
		private const string KEY_ITEMS = "items";
		private const string KEY_REWARDS = "rewards";

		private const string KEY_ITEM_ID     = "id";
		private const string KEY_ITEM_RARITY = "rarity";
		
		private readonly List<CollectionItem> _collectionItems = new List<CollectionItem>();
		private readonly List<BaseReward> _rewards = new List<BaseReward>();
		private readonly ICollectionRewardController _rewardController;
		
		private readonly CustomLogProvider _logger;
		private CollectionsType _id;
		
		public Collection( ICollectionRewardController rewardController )
		{
			_rewardController = rewardController;
			_logger = PermanentSingleton<LoggerController>.Instance.Logger;
		}
		
		public CollectionsType Id => _id;

		public IEnumerable<CollectionItem> Items => _collectionItems; 
		
		public List<BaseReward> Rewards => _rewards;

		/// <summary>
		/// Counts the items the player owns at least one copy of. Owning 2 apples and 0 bananas
		/// gives 1.
		/// </summary>
		public int FoundItems => _collectionItems.Count( i => _rewardController.GetItemsCount( i.Id ) > 0 );

		public int TotalItems => _collectionItems.Count;

		/// <summary>
		/// The number of complete sets is the lowest owned count across all items. Apple 3 and
		/// banana 1 gives 1. LINQ Min throws InvalidOperationException when the item list is empty.
		/// </summary>
		public int FullSetCount => _collectionItems.Min( i => _rewardController.GetItemsCount( i.Id ) );

		public bool IsContain( CollectionItemType collectionItem )
		{
			return _collectionItems.Exists( i => i.Id == collectionItem );
		}
		
		public void ParseCollectionItems( Boomlagoon.JSON.JSONObject obj )
		{
			// When a key is missing the default stays: the id keeps its current value, an item id
			// stays none and a rarity stays 0.
			if ( obj.ContainsKey( KEY_ID ) )
			{
				string strId = obj.GetString( KEY_ID );
				_id = CollectionConverter.ToCollectionType( strId );
			}
			
			if ( obj.ContainsKey( KEY_ITEMS ) )
			{
				var jsonItems = obj.GetArray( KEY_ITEMS );
				foreach ( var jitem in jsonItems )
				{
					var jobj = jitem.Obj;
					var itemId = CollectionItemType.none;
					var rarity = 0;
					if ( jobj.ContainsKey( KEY_ITEM_ID ) )
					{
						itemId = CollectionConverter.ToCollectionItemType( jobj.GetString( KEY_ITEM_ID ) );
					}
					if ( jobj.ContainsKey( KEY_ITEM_RARITY ) )
					{
						// The JSON number is truncated to an int here and cast to the rarity enum
						// in AddItemCollection.
						rarity = (int)jobj.GetNumber( KEY_ITEM_RARITY );
					}
					AddItemCollection( itemId, rarity );
				}
			}

			if (obj.ContainsKey(KEY_REWARDS))
			{
				var arrObj = obj.GetArray(KEY_REWARDS);

				foreach ( var jreward in arrObj )
				{
					// Each reward reads its own fields from its JSON object.
					var baseReward = new BaseReward(jreward.Obj);
					_rewards.Add( baseReward );
				}
			}
		}

		/// <summary>
		/// Without a controller there are no counts, so the result is false. Otherwise it is true
		/// only when no item has a count of 0, which means a collection with no items counts as
		/// collected.
		/// </summary>
		public bool IsCollected()
		{
			if ( _rewardController == null )
			{
				return false;
			}
		
			foreach ( var item in _collectionItems )
			{
				if ( _rewardController.GetItemsCount( item.Id ) == 0 )
				{
					return false;
				}
			}

			return true;
		}
		
		private void AddItemCollection( CollectionItemType collectionItem, int rarity )
		{
			// Keeps item ids unique: the first occurrence is kept, and any later one is logged and
			// dropped.
			if ( !_collectionItems.Exists( i => i.Id == collectionItem ) )
			{
				_collectionItems.Add( new CollectionItem( collectionItem, (CollectionItemRarity)rarity ) );
			}
			else
			{
				_logger.LogErrorFormat( this, "Duplicate item {0} to collection {1}", collectionItem, Id );
			}
		}
	}
}
