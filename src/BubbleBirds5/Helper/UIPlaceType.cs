/*
 * Places in the UI, such as the lucky box or collection, with None first.
 */
namespace BubbleBirds5.Helper
{
    public enum UIPlaceType
    {
        None,
        LuckyBox,
        Collection,
        ApplyReward,
        CollectionItemBack
    }
}
