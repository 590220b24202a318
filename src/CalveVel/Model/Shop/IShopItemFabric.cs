/*
 * Declares a factory that returns the shop items for one TabShopType, built from tab containers
 * keyed by PurchaseGroupType.
 */
using System.Collections.Generic;
using static CalveVel.Model.Shop.ShopItemsContainer;
using UnityEngine;

namespace CalveVel.Model.Shop {
  public interface IShopItemFabric {
    List<IShopItem> GetItems( Dictionary<PurchaseGroupType, GroupTabContainer> groupPurchase, TabShopType type );
  }
}
