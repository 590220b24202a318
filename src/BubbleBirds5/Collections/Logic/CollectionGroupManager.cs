/*
 * Builds the weighted groups from a JSON array in which each entry names a group and lists items
 * with weights. For each recognized group name it creates one CollectionGroup per known
 * collection. It then files each item into the group of the collection that contains that item.
 * GetRandomItemCollection finds the pair of group and collection type and hands the draw to it.
 * The collections must be filled and their items parsed before ParseGroup runs, because both group
 * creation and item routing read them.
 */
using System.Collections.Generic;
using Boomlagoon.JSON;
using BubbleBirds5.Collections.Logic.Converter;
using BubbleBirds5.Logger;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Melteria.Logger.Logic.LogProvider;

namespace BubbleBirds5.Collections.Logic
{
    public class CollectionGroupManager : ICollectionGroupManager
    {
        private const string KEY_ID = "id";
        private const string KEY_ITEMS = "items";
        private CustomLogProvider _logger;

        /// <summary>
        /// The list passed to the constructor; it is read here but never changed.
        /// </summary>
        private List<ICollection> _collections;
        private List<ICollectionGroup> _groups = new List<ICollectionGroup>();
        
        public CollectionGroupManager( List<ICollection> collections )
        {
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
            _collections = collections;
        }
        
        public void ParseGroup( JSONArray arrObj )
        {
            if ( arrObj == null )
            {
                return;
            }
            
            foreach ( var obj in arrObj )
            {
                var jObj = obj.Obj;
                // Stays none when the entry has no id key, and in that case no groups are created
                // for the entry.
                var group = CollectionsGroup.none;
                
                if ( jObj.ContainsKey( KEY_ID ) )
                {
                    string strGroup = jObj.GetString( KEY_ID );
                    group = CollectionConverter.ToCollectionGroup( strGroup );
                    // An unknown group name skips the whole entry, including its items.
                    if ( group == CollectionsGroup.none )
                    {
                        _logger.LogErrorFormat( this, "Error create collection group {0}", strGroup );
                        continue;
                    }
                    
                    
                    // If the same group name appears twice, a second set of groups is added.
                    // GetGroup returns the first match, so items go to the first set.
                    CreateGroups( group );
                }
                
                if ( jObj.ContainsKey( KEY_ITEMS ) )
                {
                    var jItemsArr = jObj.GetArray( KEY_ITEMS );
                    foreach ( var itemObj in jItemsArr )
                    {
                        var probabilityItem = new ProbabilityItem( itemObj.Obj );
                        // Items are routed by the collection that contains them. Items found in no
                        // collection are logged in GetCollectionType and skipped.
                        var collectionType = GetCollectionType( probabilityItem.IdItem );
                        if ( collectionType != CollectionsType.none )
                        {
                            var collectionGroup = GetGroup( group, collectionType );
                            collectionGroup.AddProbabilityItem( probabilityItem );
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns none when no group matches the pair; GetGroup also logs in that case.
        /// </summary>
        public CollectionItemType GetRandomItemCollection( CollectionsGroup group, CollectionsType type )
        {
            var collectionGroup = GetGroup( group, type );
            if ( collectionGroup != null )
            {
                return collectionGroup.GetRandomItem();
            }
            
            _logger.LogErrorFormat( this, "Error GetRandomItemCollection. Group {0} - {1} no find",group, type  );
            return CollectionItemType.none;
        }

        private void CreateGroups( CollectionsGroup group )
        {
            foreach ( var collection in _collections )
            {
                AddGroup( new CollectionGroup( group, collection.Id ) );
            }
        }

        private ICollectionGroup GetGroup( CollectionsGroup group, CollectionsType type )
        {
            // Matches on both group and collection type, and Find returns the first match.
            var findedGroup = _groups.Find( x => x.Group == group && x.CollectionType == type );
            if ( findedGroup != null )
            {
                return findedGroup;
            }
            
            _logger.LogErrorFormat( this, "Error GetGroup. Group {0} - {1} no find",group, type  );
            return null;
        }

        private CollectionsType GetCollectionType( CollectionItemType collectionItem )
        {
            // Returns the first collection whose item list holds this item.
            var collection = _collections.Find( x => x.IsContain( collectionItem ) );
            if ( collection != null )
            {
                return collection.Id;
            }
            
            // ToStr yields an empty string for item types missing from the converter table.
            _logger.LogErrorFormat( this, "Error GetCollectionType for {0}", collectionItem.ToStr() );
            return CollectionsType.none;
        }
        
        private void AddGroup( ICollectionGroup group )
        {
            _groups.Add( group );
        }
    }
}
