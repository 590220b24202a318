/*
 * Shop item display styles, numbered explicitly from none at 0 to bestValue at 3.
 */
namespace CalveVel.Model.Shop
{
    public enum ShopItemViewType
    {
        none=0, 
        simpleLot=1,
        popularLot=2,
        bestValue=3
    }
}
