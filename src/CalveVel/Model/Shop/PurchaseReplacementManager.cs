/*
 * Looks up, per shop tab, the purchase ids linked to a given purchase id. It is backed by two
 * dictionaries keyed by purchase id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalveVel.Model.Shop
{
    public class PurchaseReplacementManager : IPurchaseReplacementManager
    {
        private static readonly List<string> Empty = new List<string>();

        private Dictionary<string, List<string>> _lessReplacementData =
            new Dictionary<string, List<string>>();

        private Dictionary<string, List<string>> _moreReplacementData =
            new Dictionary<string, List<string>>();

        public PurchaseReplacementManager()
        {
        }

        public List<string> GetIdRemovePurchase(string idPurchase, ShopItemsContainer.TabShopType shopType)
        {
            // Less selects the first table; every other tab type uses the second.
            var dictionary = shopType == ShopItemsContainer.TabShopType.Less
                ? _lessReplacementData
                : _moreReplacementData;

            if (dictionary.ContainsKey(idPurchase))
            {
                return dictionary[idPurchase];
            }

            // A missing id returns the single shared static empty list, never null.
            return Empty;
        }
    }
}
