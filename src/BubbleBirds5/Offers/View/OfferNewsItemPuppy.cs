/*
 * Renders an offer as a news item with price, optional discount badge, reward views laid out in
 * one grid, and a buy button. Initialize binds the button to the first shop item listed in
 * IdAddShopItems, then shows its price and the rewards of every listed item. UpdateShopItemPrice
 * refreshes only the price and badge. The buy callback comes from SetBuyCallback and receives that
 * first shop item.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Offers.Logic;
using UnityEngine;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.Shop;

namespace BubbleBirds5.Offers.View
{
    public class OfferNewsItemPuppy : OfferNewsItemBase
    {
        [SerializeField] private UIButton _btnBuy;
        [SerializeField] private UILabel _lbDiscontPercent;
        [SerializeField] private UILabel _lbSaveMoney;
        [SerializeField] private UILabel _lbPrice;
        [SerializeField] private GameObject _objDiscont;
        [SerializeField] private List<BaseRewardView> _rewardsView = new List<BaseRewardView>();
        [SerializeField] private UIGrid _grid;
        

        Action<IShopItem> _buyCallback;
        IShopItem _currentShopItem;
        
        public override void Initialize(IOffer offer)
        {
            base.Initialize(offer);

            // Prevents duplicate click handlers when the item is initialized again.
            _btnBuy.onClick.Clear();
            _btnBuy.onClick.Add(new EventDelegate(OnClickBuy));

            // An empty id list searches for the empty string; a miss is logged, leaving price and
            // badge unchanged and buy disabled.
            var idShopItem = offer.IdAddShopItems.Count <= 0 ? string.Empty : offer.IdAddShopItems[0];
            _currentShopItem = PermanentSingleton<ShopManager>.Instance.CurrentContainer.
                GetItemById(idShopItem);

            if (_currentShopItem == null)
            {
                Debug.LogErrorFormat("Error set shop item {0} for offer news", idShopItem);
            }
            RefreshPrice();
            SetReward(offer.IdAddShopItems);
            RepositionGrid();
        }

        public override void SetBuyCallback(Action<IShopItem> callback)
        {
            _buyCallback = callback;
        }

        protected override void UpdateShopItemPrice()
        {
            RefreshPrice();
        }

        private void RefreshPrice()
        {
            if (_currentShopItem != null)
            {
                _lbPrice.text = _currentShopItem.ShopItemInfo.PriceUI;
                SetDiscont(_currentShopItem);
            }
        }

        private void OnClickBuy()
        {
            // A click is ignored until a callback is set or when the shop item lookup failed.
            if (_buyCallback != null && _currentShopItem != null)
            {
                _buyCallback(_currentShopItem);
            }
        }
        
        private void SetReward(List<string> shopItems)
        {
            var allReward = new List<BaseReward>();
            foreach (var id in shopItems)
            {
                allReward.AddRange(GetRewardItemsForPurchase(id));
            }
            
            int i;
            // Each reward goes to the view at the same index, until one list runs out. With 4
            // rewards and 3 views, the fourth reward is not shown; unused views are hidden below.
            for (i = 0; i < allReward.Count && i < _rewardsView.Count; i++)
            {
                var view = _rewardsView[i];
                view.SetReward(allReward[i]);
                NGUITools.SetActive(view.gameObject, true);
            }
 
            for (var j = i; j < _rewardsView.Count; j++)
            {
                NGUITools.SetActive(_rewardsView[j].gameObject,false);
            }
        }

        private List<BaseReward> GetRewardItemsForPurchase(string id)
        {
            var shopItem = PermanentSingleton<ShopManager>.Instance.CurrentContainer.GetItemById(id);
            if (shopItem != null)
            {
                return shopItem.Reward.Rewards;
            }

            // An unknown shop item contributes nothing instead of breaking the list.
            Debug.LogErrorFormat("Error GetRewardItemsForPurchase!!! ShopItem {0} no find!", id);
            return new List<BaseReward>();
        }

        private void RepositionGrid()
        {
            _grid.Reposition();
            // Immediate layout plus a flag for another layout on the grid's next update.
            _grid.repositionNow = true;
        }
        
        private void SetDiscont(IShopItem shopItem)
        {
            // The badge requires a positive saving and a positive percent, otherwise it is hidden.
            if (shopItem == null || shopItem.ShopItemInfo.SaveMoney <= 0
                || shopItem.ShopItemInfo.DiscountPercent <= 0)
            {
                NGUITools.SetActive(_objDiscont,false);
                return;
            }
            
            NGUITools.SetActive(_objDiscont, true);
            // The percent is stored as a fraction, so 0.5 shows as -50 %; the saving is shown with
            // the price's currency.
            _lbDiscontPercent.text = string.Format("-{0} %", shopItem.ShopItemInfo.DiscountPercent*100f);
            _lbSaveMoney.text = string.Format("{0}{1}", shopItem.ShopItemInfo.SaveMoney, shopItem.ShopItemInfo.CurrencyFromPrice);
        }
    }
}
