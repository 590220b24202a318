/*
 * Groups used when picking random collection items, with none as the first value.
 */
namespace BubbleBirds5.Collections.Logic
{
    public enum CollectionsGroup
    {
        none,
        levels,
        luckyBox,
        daily
    }
}
