/*
 * Lists collectible items. none is fixed at zero and the items follow in five blocks of five, so
 * inserting an item shifts the numeric value of every later one.
 */
namespace BubbleBirds5.Collections.Logic
{
    public enum CollectionItemType
    {
        none=0,
        
        apple,
        banana,
        kiwi,
        blueberry,
        orange,
        
        nut,
        bolt,
        screwdriver,
        pliers, 
        gloves,
        
        fork,
        spoon,
        salt,
        potholder,
        sandwich,
        
        candy,
        champagne,
        cake,
        bow,
        candle,
        
        goldcoin,
        book,
        magnifier,
        watch,
        bracelet
    }
}
