/*
 * Factory for shop item views: it builds one under a parent and checks whether an existing view
 * matches an item.
 */
using BubbleBirds5.View.Shop;
using UnityEngine;
using CalveVel.Model.Shop;

namespace BubbleBirds5.View.Shop {
    public interface IShopItemViewFabric {
        void Initialize();
        ShopItemView CreateItemView(IShopItem shopItem, Transform parent);
        bool IsCorrectView(ShopItemView view, IShopItem shopItem);
    }
}
