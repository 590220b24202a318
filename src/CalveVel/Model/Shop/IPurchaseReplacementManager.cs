/*
 * Returns the purchase ids to remove for a given purchase id and shop tab type.
 */
using System.Collections.Generic;

namespace CalveVel.Model.Shop
{
    public interface IPurchaseReplacementManager
    {
        List<string> GetIdRemovePurchase(string idPurchase,
            ShopItemsContainer.TabShopType shopType);
    }
}
