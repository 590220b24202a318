/*
 * Shop tile for a currency pack. It shows the pack's icon, the first reward amount and the price,
 * and when the item carries a discount it also shows a pre-discount amount. Colours and button
 * sprites come from a preset chosen in SetIndex by the tile's position. OnInit wires the buy
 * button and fills the UI before the base initialisation runs.
 */
using BubbleBirds5.Controller.Shop;
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.Rewards;

namespace BubbleBirds5.View.Shop
{
    public abstract class ShopCoinOfferItemBase : ShopSpecialItemView
    {
        [SerializeField]
        UIButton _buyButton;
        [SerializeField]
        UILabel _currencyCountLabel;
        [SerializeField]
        UILabel _priceLabel;
        [SerializeField]
        UISprite _iconSprite;
        [SerializeField]
        UILabel _oldCurrencyCountLabel;
        [SerializeField]
        GameObject _objOldReward;
        /// <summary>
        /// Looked up by type in GetPresets; the first entry is the fallback for any type that is
        /// missing.
        /// </summary>
        [SerializeField]
        protected List<ShopItemPresets> _presetsBtn = new List<ShopItemPresets>();

        private ShopItemPresets _curPreset;

        /// <summary>
        /// White variants of the timer clips that ShopSpecialItemView plays.
        /// </summary>
        protected override string NameTimerAnimDefault
        {
            get
            {
                return "DefaultWhite";
            }
        }

        protected override string NameTimerAnimNull
        {
            get
            {
                return "NullTimerWhite";
            }
        }

        public override void OnInit()
        {
            _buyButton.onClick.Add(new EventDelegate(BuyButtonOnClick));

            RefreshUI();

            base.OnInit();
        }

        public override void RefreshUI()
        {
            if (ShopItem == null)
                return;

            if (_iconSprite != null)
            {
                string icIcon = Singleton<ShopViewController>.Instance.GetNameIcon(ShopItem.ShopItemInfo.ID);
                _iconSprite.spriteName = icIcon;
                _iconSprite.SetDirty();

                NGUITools.MakePixelPerfect(_iconSprite.transform);
            }

            // Only the first reward of a SpecialReward is shown. Any other reward type, or an
            // empty list, leaves the amount label and the discount untouched.
            SpecialReward curReward = ShopItem.Reward as SpecialReward;
            BaseReward curBaseReward = null;
            if (curReward != null && curReward.Rewards.Count > 0)
                curBaseReward = curReward.Rewards[0];


            if (curBaseReward != null)
            {
                if (_currencyCountLabel != null)
                    _currencyCountLabel.text = curBaseReward.number.ToString("# ###");

                SetDiscount(curBaseReward.number, ShopItem.ShopItemInfo);
            }

            _priceLabel.text = ShopItem.ShopItemInfo.PriceUI;

            base.RefreshUI();
        }

        public override void SetIndex(int i, int count)
        {
            ShopItemPresets.TypeShopItemPresets typePresets = ShopItemPresets.TypeShopItemPresets.lot1_3;
            // Positions 3 and 4 get their own presets; every other index, including 0 to 2 and
            // anything above 4, uses lot1_3.
            if(i == 3)
            {
                typePresets = ShopItemPresets.TypeShopItemPresets.lot4;
            }
            else if (i == 4)
            {
                typePresets = ShopItemPresets.TypeShopItemPresets.lot5;
            }
            ApplyPresets(GetPresets(typePresets));

            base.SetIndex(i, count);
        }

        private ShopItemPresets GetPresets(ShopItemPresets.TypeShopItemPresets typePresets)
        {
            ShopItemPresets findPresets = _presetsBtn.Find(x => x.Type == typePresets);
            // Returns null only when the list is empty; ApplyPresets then keeps the current look.
            if (findPresets == null && _presetsBtn.Count > 0)
            {
                findPresets = _presetsBtn[0];
            }

            return findPresets;
        }

        private void ApplyPresets(ShopItemPresets presets)
        {
            if (presets == null)
                return;

            _curPreset = presets;

            _currencyCountLabel.effectColor = presets.ClShadowAwardLabel;
            _priceLabel.color = presets.ClPriceLabel;
            _buyButton.normalSprite = presets.NameBack;
            _buyButton.pressed = presets.ClBtnPressed;
        }

        private void SetDiscount(float curCount, CalveVel.Model.Shop.ShopItemInfo itemInfo)
        {
            // Both a positive saving and a positive percent are needed; otherwise the old amount
            // is hidden.
            if (itemInfo.SaveMoney <= 0 || itemInfo.DiscountPercent <= 0)
            {
                NGUITools.SetActive(_objOldReward, false);
                return;
            }

            NGUITools.SetActive(_objOldReward, true);
            // The shown amount is multiplied by DiscountPercent and truncated: 1200 with 0.5 gives
            // 600, and 999 with 1.5 gives 1498.
            int oldCount = (int) (curCount * itemInfo.DiscountPercent);
            _oldCurrencyCountLabel.text = oldCount.ToString("# ###");
        }
    }
}
