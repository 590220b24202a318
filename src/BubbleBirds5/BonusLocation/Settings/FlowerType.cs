/*
 * Flower types for the bonus location, with None as the first value.
 */
namespace BubbleBirds5.BonusLocation.Settings
{
    public enum FlowerType
    {
        None,
        Type1,
        Type2,
        Type3
    }
}
