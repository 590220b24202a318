/*
 * Kinds of collections, with none first and rare as a kind of its own.
 */
namespace BubbleBirds5.Collections.Logic
{
    public enum CollectionsType
    {
        none,
        fruit,
        mechanics,
        kitchen,
        holiday,
        rare
    }
}
