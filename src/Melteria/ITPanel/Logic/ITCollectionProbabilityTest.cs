/*
 * Debug button that estimates how often each collection item is drawn. On click it runs one report
 * for each collections group except none. Each report samples the controller's random item pick a
 * set number of times for the chosen collection type, counts the hits per item, and logs the
 * percentages and raw counts.
 */
using System.Collections.Generic;
using BubbleBirds5.Collections.Logic;
using BubbleBirds5.Collections.Logic.Game;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using Melteria.ITPanel.Logic;

using UnityEngine;
namespace Melteria.ITPanel.Logic
{
    public class ITCollectionProbabilityTest : ITButton
    {
        private CollectionsType _type;

        private CollectionsGroup _group;
        
        private int _countIteration;

        private CollectionsController _collectionsController;

        public ITCollectionProbabilityTest(string label, CollectionsType type, int countIteration)
        {
            Label = string.Format("{0}: {1} :{2}",label, type, countIteration);
            
            _type = type;
            _countIteration = countIteration;
            _collectionsController = PermanentSingleton<CollectionsController>.Instance;
        }

        public override bool IsAvaliable => true;

        protected override void OnClick()
        {
            // Each defined group except none gets its own report.
            System.Array values = System.Enum.GetValues(typeof(CollectionsGroup));
            foreach (CollectionsGroup value in values)
            {
                if (value == CollectionsGroup.none)
                    continue;
                
                PrintProbability(_type, value, _countIteration);
            }
        }

        private void PrintProbability(CollectionsType type, CollectionsGroup group, int countIteration)
        {
            // Every item of the collection starts at zero, so items that are never drawn still
            // appear in the report with 0%.
            Dictionary<CollectionItemType, int> result = new Dictionary<CollectionItemType, int>();

            ICollection collection = _collectionsController.GetCollection(type);

            foreach (var itemCollection in collection.Items)
            {
                result.Add(itemCollection.Id, 0);
            }
            
            for (int i = 0; i < countIteration; i++)
            {

                CollectionItemType randomItemCollection =
                    _collectionsController.GetRandomItemCollection(type, group);

                // The drawn item must be one of the collection's items, because the indexer only
                // finds the keys added above.
                result[randomItemCollection] += 1;
            }

            string resultMsg = string.Format("Probability {0} : {1} count {2}\n", type, group, countIteration);
            foreach (var pair in result)
            {
                // Example: 1000 iterations with 250 hits for an item gives 250 / 1000 * 100 = 25%.
                // The float casts avoid integer division, which would give 0. A countIteration of
                // 0 skips sampling and produces NaN.
                float probabilityPercent = ((float) pair.Value / (float) countIteration) * 100;
                resultMsg += string.Format("{0} : {1}% : {2}\n", pair.Key, probabilityPercent, pair.Value);
            }
            
            Debug.Log(resultMsg);
        }
    } 
} 
