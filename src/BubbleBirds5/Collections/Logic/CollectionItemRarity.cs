/*
 * Two rarity levels for collection items: simple and rare.
 */
namespace BubbleBirds5.Collections.Logic
{
    public enum CollectionItemRarity
    {
        simple,
        rare
    }
}
