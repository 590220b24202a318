/*
 * Wraps a starter pack's data and finds its reward in the shop. Id is the pack's add-shop-item id,
 * or empty when there is no data. Reward looks that id up in the shop's current container on every
 * read, so it follows the container in use at that moment.
 */
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.Shop;

namespace BubbleBirds5.Offers.StarterPack.Logic
{
    public class StarterPackItem
    {
        private StarterPackOffer.PackData _packData;
        private string _id = string.Empty;

        public StarterPackItem(StarterPackOffer.PackData packData)
        {
            _packData = packData;
        }

        public IShopItem Reward
        {
            get
            {
                return PermanentSingleton<ShopManager>.Instance.CurrentContainer.GetItemById(Id);
            }
        }

        public StarterPackOffer.PackData PackData
        {
            get
            {
                return _packData;
            }
        }
        
        public string Id
        {
            get
            {
                return _packData == null ? string.Empty : _packData.idAddShopItem;
            }
        }
    }
}
