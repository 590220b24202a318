/*
 * A group of one collection type that returns a random item and accepts probability items.
 */
namespace BubbleBirds5.Collections.Logic
{
    public interface ICollectionGroup
    {
        CollectionsGroup Group { get; }
        CollectionsType CollectionType { get;  }
        CollectionItemType GetRandomItem();
        void AddProbabilityItem(ProbabilityItem probabilityItem);
    }
}
