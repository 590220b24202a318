/*
 * Picks a random collection item for a given group and collection type.
 */
namespace BubbleBirds5.Collections.Logic
{
    public interface ICollectionGroupManager
    {
        CollectionItemType GetRandomItemCollection(CollectionsGroup group, CollectionsType type);
    }
}
