/*
 * Задача фабрики
 * смотрит сколько места свободно
 * проверяет есть ли активне оффера для текущего таба
 * если есть, то пытается подстваить вместо айтемов в категории оффера
 * если свободное место больше чем размер оффера, то дополняем
 * Если свободного места не осталось, то показываем как есть
 */
using System.Collections.Generic;
using System;
using BubbleBirds5.Offers.Logic;
using UnityEngine;

namespace CalveVel.Model.Shop
{
    public class ShopItemFabric : IShopItemFabric
    {
        /// <summary>
        /// Slot capacities used by GetFreeSpace: the Coins tab holds 6 slot units, while the Offers
        /// tab and every other tab type hold 1.
        /// </summary>
        private const int MAX_SHOP_COINS_PLACE = 6;
        private const int MAX_SHOP_OFFER_PLACE = 1;
        private readonly IOffersController _offersController;

        /// <summary>
        /// When true, GetItems dumps the filtered list through Debug.LogError before sorting.
        /// </summary>
        private bool _enableLog; 
        
        public ShopItemFabric(IOffersController starterPackController)
        {
            _offersController = starterPackController;
        }

        /// <summary>
        /// Builds a new list from the Normal group's tab, lets active offers replace items in it,
        /// then sorts by SortOrder. With no Normal group the result is empty and offers are never
        /// consulted. The list itself is new, but its items are the containers' own instances.
        /// </summary>
        public List<IShopItem> GetItems(Dictionary<ShopItemsContainer.PurchaseGroupType, ShopItemsContainer.GroupTabContainer> groupPurchase, ShopItemsContainer.TabShopType type)
        {
            var purchases = new List<IShopItem>();
            
            if (!groupPurchase.ContainsKey(ShopItemsContainer.PurchaseGroupType.Normal))
            {
                return purchases;
            }
            
            //Составляем лист элементов категории
            var normal = groupPurchase[ShopItemsContainer.PurchaseGroupType.Normal];
            if (normal != null)
            {
                var tabNormal = normal.GetTab(type);
                if (tabNormal != null)
                {
                    purchases.AddRange(tabNormal.ShopItems);
                }   
            }
            
            //Ищем активные офферы. Определяем шопайтемы на удаление и добавление
            FilterOffer(purchases, groupPurchase, type);   
            
            if (_enableLog) {
                PrintPurchase(type, purchases);   
            }
           
            // Sorting comes last so that added offer items take their place by SortOrder instead
            // of staying at the end. List.Sort does not keep the relative order of items with
            // equal SortOrder.
            SortPurchase(purchases);
            return purchases;
        }

        private void SortPurchase(List<IShopItem> _purchases)
        {
            if (_purchases == null)
            {
                return;
            }
            
            _purchases.Sort((a, b) => a.ShopItemInfo.SortOrder.CompareTo(b.ShopItemInfo.SortOrder));
        }

        /// <summary>
        /// Фильтрация и подмена айтемов с сохранением их слотов
        /// </summary>
        private void FilterOffer(List<IShopItem> items, 
            Dictionary<ShopItemsContainer.PurchaseGroupType, ShopItemsContainer.GroupTabContainer> groupPurchase,
            ShopItemsContainer.TabShopType type)
        {
            // Removals for every offer run before any addition, so slots freed by one offer can be
            // taken by items of any offer.
            var currentOffers = _offersController.GetActiveOffers();
            //нет офферов, покажем так как есть
            if (currentOffers.Count == 0)
            {
                return;
            }
            //есть офферы, будем с ними работать
            foreach (var currentOffer in currentOffers)
            {
                //для всех офферов у текущего таба удаляем айтемы
                foreach (var removeIdItem in currentOffer.IdRemoveShopItems)
                {
                    // Find returns only the first item with this id; an id that is not in the list
                    // is skipped.
                    var removeItem = items.Find(x => x.Id == removeIdItem);
                    if (removeItem != null)
                    {
                        items.Remove(removeItem);
                    }
                }
            }
            //добавление айтемов оффера в ту же пустоту
            ShopItemsContainer.GroupTabContainer offertContainer;
            groupPurchase.TryGetValue(ShopItemsContainer.PurchaseGroupType.Offers, out offertContainer);
            if (offertContainer != null)
            {
                var tabContainer = offertContainer.GetTab(type);
                if (tabContainer != null)
                {
                    foreach (var item in currentOffers)
                    {
                        foreach (var addIdItem in item.IdAddShopItems)
                        {
                            var addItem = tabContainer.GetItemById(addIdItem);
                            // Free space is recomputed before each addition, so items are added in
                            // offer order while they fit, and a later, smaller item can still fit
                            // after a larger one was refused. Example on the Coins tab: items of
                            // size 1, 1 and 2 fill 4 of 6 units, so an offer item of size 2 is
                            // added and a following one of size 1 is not.
                            if(addItem != null && GetFreeSpace(items, type) >= addItem.ShopItemInfo.SizePlace)
                            {
                                // This writes onto the tab container's own instance, so the timer
                                // stays on that object for later reads.
                                addItem.DataObj = item.Timer;
                                items.Add(addItem);
                            }
                        }        
                    }
                }
            }
        }

        private void PrintPurchase(ShopItemsContainer.TabShopType type, List<IShopItem> items)
        {
            var text = string.Format("Purchase for tab: {0}\n",type);
            if (items != null)
            {
                foreach (var item in items)
                {
                    text += string.Format("{0} : {1} \n", item.Id, item.ShopItemInfo.TypeView);
                }
            }
            Debug.LogError(text);
        }

        /// <summary>
        /// Free space is capacity minus the summed SizePlace of the items. It goes negative when
        /// the Normal items already exceed capacity. A null list counts as empty with capacity 1.
        /// </summary>
        private int GetFreeSpace(List<IShopItem> items, ShopItemsContainer.TabShopType type)
        {
            var filled = 0;
            var maxSpace = MAX_SHOP_OFFER_PLACE;
            if (items != null)
            {
                filled = GetCurrentFillSpace(items);
                switch (type)
                {
                    case ShopItemsContainer.TabShopType.Coins:
                        maxSpace = MAX_SHOP_COINS_PLACE;
                        break;
                    case ShopItemsContainer.TabShopType.Offers:
                        maxSpace = MAX_SHOP_OFFER_PLACE;
                        break;
                }
            }
            var space = maxSpace - filled;
            return space;
        }

        private int GetCurrentFillSpace(List<IShopItem> items)
        {
            var count = 0;
            foreach (var item in items)
            {
                count += item.ShopItemInfo.SizePlace;
            }
            return count;
        }
    }
}
