/*
 * An immutable pair of an item type and its rarity, as read from a collection's JSON.
 */
namespace BubbleBirds5.Collections.Logic
{
    public class CollectionItem
    {
        public readonly CollectionItemType Id;
        public readonly CollectionItemRarity Rarity;

        public CollectionItem( CollectionItemType id, CollectionItemRarity rarity )
        {
            Id = id;
            Rarity = rarity;
        }
    }
}
