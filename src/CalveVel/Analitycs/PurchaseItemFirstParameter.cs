/*
 * String-valued shop purchase payload: the player's progress as the last location level number,
 * and the shop item ID as the purchase type.
 */
using System.Collections.Generic;
using BubbleBirds5.Controller;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.Shop;


namespace CalveVel.Analitycs
{
    public class PurchaseItemFirstParameter : IAnalyticsDataProvider<string>
    {
        private readonly string _eventID;
        private readonly IShopItem _shopItem;

        public PurchaseItemFirstParameter(string eventID, IShopItem shopItem)
        {
            _eventID = eventID;
            _shopItem = shopItem;
        }

        public string EventId
        {
            get { return _eventID; }
        }

        /// <summary>
        /// Reads progress at call time and writes it as plain decimal digits with "D"; for example,
        /// level 7 becomes "7".
        /// </summary>
        public Dictionary<string, string> GetData()
        {
            return new Dictionary<string, string>()
            {
                
                {"progress", ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber.ToString("D")},
                {"type_of_purchase", _shopItem.ShopItemInfo.ID}             
            };
        }

        public static PurchaseItemFirstParameter Create(string eventID, IShopItem shopItem)
        {
            return new PurchaseItemFirstParameter(eventID, shopItem);
        }
    }
}
