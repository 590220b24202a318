/*
 * Shows an offer as a news item with a price, a single reward view, and a second reward view shown
 * only when the shop item is discounted. A buy button hands the first shop item to a callback set
 * by the caller. Initialize resolves the first id in IdAddShopItems and calls RefreshPrice.
 * RefreshPrice sets the price and, through the inherited _offer, fills both reward views.
 * UpdateShopItemPrice repeats that path, so rewards are redrawn together with the price.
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
    public class OfferNewsItemPuppySingle : OfferNewsItemBase
    {
        [SerializeField] private UIButton _btnBuy;
        [SerializeField] private UILabel _lbPrice;
        [SerializeField] private BaseRewardView _oldRewardView;
        [SerializeField] private GameObject _objOldReward;
        [SerializeField] private UIGrid _grid;
        [SerializeField] private BaseRewardView _rewardsView;

        Action<IShopItem> _buyCallback;
        IShopItem _currentShopItem;

        public override void Initialize(IOffer offer)
        {
            base.Initialize(offer);

            // Clearing avoids stacking handlers across Initialize calls.
            _btnBuy.onClick.Clear();
            _btnBuy.onClick.Add(new EventDelegate(OnClickBuy));

            // An empty id list looks up the empty string; a miss is logged and leaves price,
            // rewards and buy inactive.
            var idShopItem = offer.IdAddShopItems.Count <= 0 ? string.Empty : offer.IdAddShopItems[0];
            _currentShopItem = PermanentSingleton<ShopManager>.Instance.CurrentContainer.
                GetItemById(idShopItem);

            if (_currentShopItem == null)
            {
                Debug.LogErrorFormat("Error set shop item {0} for offer news", idShopItem);
            }
            RefreshPrice();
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
                // Rewards are set here instead of in Initialize, so every price update also
                // redraws them; _offer comes from the base class.
                if (_offer != null)
                {
                    SetReward(_offer.IdAddShopItems, _currentShopItem.ShopItemInfo);
                }
            }
        }

        private void OnClickBuy()
        {
            // Nothing happens until a callback is set and a shop item was found.
            if (_buyCallback != null && _currentShopItem != null)
            {
                _buyCallback(_currentShopItem);
            }
        }
        
        private void SetReward(List<string> shopItems, ShopItemInfo itemInfo)
        {
            var allReward = new List<BaseReward>();
            foreach (var id in shopItems)
            {
                allReward.AddRange(GetRewardItemsForPurchase(id));
            }

            // Only the first reward across all listed shop items is shown. With no rewards, both
            // views keep their previous content.
            if (allReward.Count > 0)
            {
                var reward = allReward[0];
                _rewardsView.SetReward(reward);
                SetDiscount(reward, itemInfo);
            }
        }

        private List<BaseReward> GetRewardItemsForPurchase(string id)
        {
            var shopItem = PermanentSingleton<ShopManager>.Instance.CurrentContainer.GetItemById(id);
            if (shopItem != null)
            {
                return shopItem.Reward.Rewards;
            }

            Debug.LogErrorFormat("Error GetRewardItemsForPurchase!!! ShopItem {0} no find!", id);
            // A missing shop item yields no rewards and is logged.
            return new List<BaseReward>();
        }
        
        private void RepositionGrid()
        {
            _grid.Reposition();
            _grid.repositionNow = true;
        }
        
        private void SetDiscount(BaseReward reward, ShopItemInfo itemInfo)
        {
            // Without a positive saving and percent, the second reward view is hidden.
            if (itemInfo.SaveMoney <= 0 || itemInfo.DiscountPercent <= 0)
            {
                NGUITools.SetActive(_objOldReward,false);
                return;
            }
            NGUITools.SetActive(_objOldReward,true);
            // The second view shows half of the reward, for example 10 shown as 5. A temporary
            // reward's timer is halved too.
            var oldRaward = new BaseReward(reward.type,reward.number/2);
            if (reward.IsTemporary)
            {
                oldRaward.timerSec = reward.timerSec/2;
            }
            _oldRewardView.SetReward(oldRaward);
        }
    }
}
