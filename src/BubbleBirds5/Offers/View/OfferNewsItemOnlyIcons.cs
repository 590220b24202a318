/*
 * Displays an offer as a news item with price, discount badge, reward views and a buy button. The
 * button passes the resolved shop item to a callback set by the caller. Initialize takes the first
 * id in IdAddShopItems, finds it in the current shop container, and fills the price and the
 * rewards of all listed items. It then lays out every grid. UpdateShopItemPrice redraws price and
 * discount for that same first item.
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
    public class OfferNewsItemOnlyIcons : OfferNewsItemBase
    {
        [SerializeField] private UIButton _btnBuy;
        [SerializeField] private UILabel _lbDiscontPercent;
        [SerializeField] private UILabel _lbSaveMoney;
        [SerializeField] private UILabel _lbPrice;
        [SerializeField] private GameObject _objDiscont;
        [SerializeField] private List<UIGrid> _grids = new List<UIGrid>();
        [SerializeField] private List<BaseRewardView> _rewardsView = new List<BaseRewardView>();

        Action<IShopItem> _buyCallback;
        IShopItem _currentShopItem;
        
        public override void Initialize(IOffer offer)
        {
            base.Initialize(offer);

            // The old handlers are removed so calling Initialize twice does not fire buy twice.
            _btnBuy.onClick.Clear();
            _btnBuy.onClick.Add(new EventDelegate(OnClickBuy));

            // With an empty id list the lookup uses the empty string. If nothing is found, the
            // error is logged and price, discount and purchase stay inactive.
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
            // Without a resolved item the labels keep whatever they showed before.
            if (_currentShopItem != null)
            {
                _lbPrice.text = _currentShopItem.ShopItemInfo.PriceUI;
                SetDiscount(_currentShopItem);
            }
        }

        private void OnClickBuy()
        {
            // Requires both a callback from SetBuyCallback and a resolved shop item.
            if (_buyCallback != null && _currentShopItem != null)
            {
                _buyCallback(_currentShopItem);
            }
        }
        
        private void SetReward(List<string> idShopItems)
        {
            var allReward = new List<BaseReward>();
            foreach (var id in idShopItems)
            {
                allReward.AddRange(GetRewardItemsForPurchase(id));
            }
            
            int i;
            // Pairs rewards and views by index up to the shorter list. For example, 2 rewards and
            // 4 views fill views 0 and 1 and hide views 2 and 3.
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

            // Logs and returns an empty list, so one unknown id only removes its own rewards.
            Debug.LogErrorFormat("Error GetRewardItemsForPurchase!!! ShopItem {0} no find!", id);
            return new List<BaseReward>();
        }

        private void RepositionGrid()
        {
            for (var i = 0; i < _grids.Count; i++)
            {
                _grids[i].Reposition();
                // Lays out now and sets repositionNow so each grid lays out again on its next
                // update.
                _grids[i].repositionNow = true;
            }
        }

        private void SetDiscount(IShopItem shopItem)
        {
            // Both values must be positive for the discount badge to show.
            if (shopItem == null || shopItem.ShopItemInfo.SaveMoney <= 0
                                 || shopItem.ShopItemInfo.DiscountPercent <= 0)
            {
                NGUITools.SetActive(_objDiscont,false);
                return;
            }
            
            NGUITools.SetActive(_objDiscont, true);
            // The fraction is scaled by 100, so 0.4 is shown as -40 %; the saving gets the price
            // currency appended.
            _lbDiscontPercent.text = string.Format("-{0} %", shopItem.ShopItemInfo.DiscountPercent*100f);
            _lbSaveMoney.text = string.Format("{0}{1}", shopItem.ShopItemInfo.SaveMoney, shopItem.ShopItemInfo.CurrencyFromPrice);
        }
    }
}
