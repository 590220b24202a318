/*
 * Counts owned collection items, adds items labelled with a source and a method, and exposes an
 * ItemsUpdated event and a hook for applied collection rewards.
 */
using System;

namespace BubbleBirds5.Collections.Logic
{
    public interface ICollectionRewardController
    {
        event Action ItemsUpdated;
        int GetItemsCount(CollectionItemType itemType);
        void AddItem(CollectionItemType itemType, int number, string source, string method);
        void OnRewardApplied(ICollection collection);
    }
}
