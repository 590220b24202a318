/*
 * Shows one offer as a news item: price, discount badge and reward views, plus a buy button that
 * hands a shop item to a callback set by the caller. Initialize wires the button and resolves the
 * first id in IdAddShopItems in the current shop container. It then fills the price and rewards
 * and repositions every grid. UpdateShopItemPrice later redraws only the price and discount.
 * Price, discount and purchase use only the first shop item, while rewards are gathered from all
 * of them.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Offers.Logic;
using BubbleBirds5.Offers.StarterPack.Logic;
using UnityEngine;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.Shop;

namespace BubbleBirds5.Offers.View
{
    public class OfferNewsItemBoy : OfferNewsItemBase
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

            // Clearing first keeps repeated Initialize calls from stacking click handlers.
            _btnBuy.onClick.Clear();
            _btnBuy.onClick.Add(new EventDelegate(OnClickBuy));

            // An offer with no shop items looks up the empty string. A failed lookup is logged,
            // price and discount are left untouched, and the button does nothing.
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
                SetDiscount(_currentShopItem);
            }
        }

        private void OnClickBuy()
        {
            // Inert until SetBuyCallback is called, and also when no shop item was found.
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
            // Views are filled in order up to the shorter list. For example, 3 rewards and 5 views
            // show views 0 to 2 and hide 3 and 4, while rewards beyond the view count are dropped.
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

            // A missing shop item adds no rewards but does not stop the others from being
            // collected.
            Debug.LogErrorFormat("Error GetRewardItemsForPurchase!!! ShopItem {0} no find!", id);
            return new List<BaseReward>();
        }

        private void RepositionGrid()
        {
            for (var i = 0; i < _grids.Count; i++)
            {
                _grids[i].Reposition();
                // Reposition lays out immediately; repositionNow also flags the grid to lay out
                // again on its next update.
                _grids[i].repositionNow = true;
            }
        }
        
        private void SetDiscount(IShopItem shopItem)
        {
            // The badge is shown only when both the saved amount and the percent are positive.
            if (shopItem == null || shopItem.ShopItemInfo.SaveMoney <= 0
                || shopItem.ShopItemInfo.DiscountPercent <= 0)
            {
                NGUITools.SetActive(_objDiscont,false);
                return;
            }
            
            NGUITools.SetActive(_objDiscont, true);
            // DiscountPercent is a fraction, so 0.25 displays as -25 %; the saved amount is
            // followed by the price's currency.
            _lbDiscontPercent.text = string.Format("-{0} %", shopItem.ShopItemInfo.DiscountPercent*100f);
            _lbSaveMoney.text = string.Format("{0}{1}", shopItem.ShopItemInfo.SaveMoney, shopItem.ShopItemInfo.CurrencyFromPrice);
        }
    }
}
