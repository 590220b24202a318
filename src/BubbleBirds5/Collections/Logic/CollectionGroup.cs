/*
 * ProbabilityItem reads an item id and a weight from JSON. CollectionGroup keeps the weighted
 * items for one pair of group and collection type and draws one of them at random in proportion to
 * its weight. Each AddProbabilityItem recomputes the cached total weight, and GetRandomItem uses
 * that total as the upper bound of its draw.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using BubbleBirds5.Collections.Logic.Converter;
using BubbleBirds5.Logger;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Melteria.Logger.Logic.LogProvider;

namespace BubbleBirds5.Collections.Logic
{
    public class ProbabilityItem
    {
        private const string KEY_ID = "id";
        private const string KEY_Probability = "probability";
		
        /// <summary>
        /// Keeps its default value when the id key is absent; Probability likewise stays 0.
        /// </summary>
        public CollectionItemType IdItem;
        public float Probability;
		
        public ProbabilityItem( JSONObject objItem )
        {
            if ( objItem.ContainsKey( KEY_ID ) )
            {
                string strId = objItem.GetString( KEY_ID );
                IdItem = CollectionConverter.ToCollectionItemType( strId );
            }
            if ( objItem.ContainsKey( KEY_Probability ) )
            {
                Probability = (float)objItem.GetNumber( KEY_Probability );
            }
        }
    }
    
    public class CollectionGroup : ICollectionGroup
    {
        private CollectionsGroup _group;
        private CollectionsType _collectionType;
        private List<ProbabilityItem> _probabilityItems = new List<ProbabilityItem>();
        private CustomLogProvider _logger;
        /// <summary>
        /// Stays -1 until the first item is added, then holds the sum of all weights.
        /// </summary>
        private float _totalProbability = -1;
        
        public CollectionGroup( CollectionsGroup group, CollectionsType collectionType )
        {
            _group = group;
            _collectionType = collectionType;
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
        }

        public CollectionsGroup Group => _group;

        public CollectionsType CollectionType => _collectionType;

        public void AddProbabilityItem( ProbabilityItem probabilityItem )
        {
            _probabilityItems.Add( probabilityItem );
            RecalculateProbability();
        }
        
        public CollectionItemType GetRandomItem()
        {
            if ( _probabilityItems.Count == 0 )
            {
                _logger.LogErrorFormat( this, "Error GetRandomItem {0} - {1}!!! CollectionGroup is empty",Group,CollectionType  );
                return CollectionItemType.none;
            }

            // Weighted pick: draw val from [0, total], add up weights in order, and return the
            // first item whose running sum reaches val. With weights 1 and 3 the total is 4; val
            // 0.5 picks the first item and val 2.7 picks the second.
            if ( _totalProbability > 0 )
            {
                float sum = 0;
                float val = UnityEngine.Random.Range( 0, _totalProbability );
                foreach ( var itemProbability in _probabilityItems )
                {
                    sum += itemProbability.Probability;
                    if ( sum >= val )
                    {
                        return itemProbability.IdItem;
                    }
                }
            }
            
            // This is reached when the total weight is 0 or negative, or when float rounding
            // leaves the last running sum below val. In either case one item is picked uniformly
            // instead.
            _logger.LogErrorFormat( this, "Error GetRandomItem {0} - {1}!!! totalProbability is corrupted",Group,CollectionType  );
            // The int overload of Random.Range excludes its maximum, so the index always lies
            // within the list.
            int indexItem = UnityEngine.Random.Range( 0, _probabilityItems.Count );
            return _probabilityItems[ indexItem ].IdItem;
        }

        private ProbabilityItem GetItem( CollectionItemType itemType )
        {
            var itemProbability = _probabilityItems.Find( x => x.IdItem == itemType );
            return itemProbability;
        }

        /// <summary>
        /// Sums the whole list again on every call rather than adding only the new weight.
        /// </summary>
        private void RecalculateProbability()
        {
            _totalProbability = 0;

            foreach ( var itemProbability in _probabilityItems )
            {
                _totalProbability += itemProbability.Probability;
            }
        }
    }
}
