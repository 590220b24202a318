/*
 * String-valued shop purchase payload with the item's analytics key, the caller's place of
 * purchase, the cost and the shop item ID; it reads no live profile data.
 */
using System.Collections.Generic;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.Shop;

namespace CalveVel.Analitycs
{
    public class PurchaseItemSecondParameter : IAnalyticsDataProvider<string>
    {
        private readonly string _eventID;
        private readonly IShopItem _shopItem;
        private readonly string _gamePlace;

        public PurchaseItemSecondParameter(string eventID, IShopItem shopItem, string gamePlace)
        {
            _eventID = eventID;
            _shopItem = shopItem;
            _gamePlace = gamePlace;
        }

        public string EventId
        {
            get { return _eventID; }
        }

        /// <summary>
        /// Cost uses the general "G" format of the current culture, so a cost of 0.99 becomes
        /// "0,99" where that culture uses a comma separator.
        /// </summary>
        public Dictionary<string, string> GetData()
        {
            return new Dictionary<string, string>()
            {
                {"name_of_purchase", _shopItem.KeyForAnalytics},                
                {"place_of_purchase", _gamePlace},
                {"money_spent", _shopItem.ShopItemInfo.Cost.ToString("G")},
                {"type_of_purchase", _shopItem.ShopItemInfo.ID}
            };
        }

        public static PurchaseItemSecondParameter Create(string eventID, IShopItem shopItem, string gamePlace)
        {
            return new PurchaseItemSecondParameter(eventID, shopItem, gamePlace);
        }
    }
}
