/*
 * Looks up all collections, a collection by type, the collection type of an item, an item's index
 * and a random item by type and group. It also reports whether any collection is collected and
 * exposes the reward controller.
 */
using System.Collections.Generic;
using BubbleBirds5.Events;

namespace BubbleBirds5.Collections.Logic
{
    public interface ICollectionsController
    {
        List<ICollection> Collections { get; }
        bool ExistCollectedCollections();
        int GetItemIndex(CollectionItemType type);
        ICollection GetCollection(CollectionsType type);
        CollectionsType GetCollectionType(CollectionItemType type);
        CollectionItemType GetRandomItemCollection(CollectionsType type, CollectionsGroup group);
        ICollectionRewardController RewardController { get; }
    }
}
