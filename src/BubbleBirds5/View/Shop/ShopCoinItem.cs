/*
 * Shows one coin pack in the shop: an icon, the amount of currency awarded, the price and a styled
 * buy button. OnInit hooks up the buy button and fills the labels from the bound ShopItem.
 * SetIndex receives the item's position in its tab, picks a colour preset for that position and
 * applies it to the labels and the button. Presets are set up in the inspector as a list keyed by
 * TypeShopItemPresets.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Controller.Shop;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.Rewards;
using UnityEngine;

namespace BubbleBirds5.View.Shop {
	/// <summary>
	/// Styling for one buy button, edited in the inspector; GetPresets looks presets up by their
	/// Type value.
	/// </summary>
	[Serializable]
	public sealed class ShopItemPresets {
		public enum TypeShopItemPresets {
			lot1_3,
			lot4,
			lot5
		}
		public TypeShopItemPresets Type;
		public String NameBack = String.Empty;
		public Color ClBtnPressed = Color.white;
		public Color ClShadowAwardLabel = Color.white;
		public Color ClPriceLabel = Color.white;
	}

	public class ShopCoinItem : ShopItemView {
		[SerializeField] UIButton _buyButton;
		[SerializeField] UILabel _currencyCountLabel;
		[SerializeField] UILabel _priceLabel;
		[SerializeField] protected UISprite _iconSprite;

		ShopItemPresets _curPreset;
		[SerializeField] List<ShopItemPresets> _presetsBtn = new List<ShopItemPresets>();

		/// <summary>
		/// The click handler is registered before the base init runs; RefreshUI does nothing if
		/// ShopItem is not yet assigned.
		/// </summary>
		public override void OnInit() {
			_buyButton.onClick.Add(new EventDelegate(BuyButtonOnClick));
			RefreshUI();
			base.OnInit();
		}

		public override void RefreshUI() {
			if (ShopItem == null) {
				return;
			}

			string nameIcon;

			if (_iconSprite != null) {
				// The icon name comes from the shop view controller, keyed by the item's info ID;
				// MakePixelPerfect then resizes the sprite to the new image.
				nameIcon = Singleton<ShopViewController>.Instance.GetNameIcon(ShopItem.ShopItemInfo.ID);
				_iconSprite.spriteName = nameIcon;
				_iconSprite.SetDirty();
				NGUITools.MakePixelPerfect(_iconSprite.transform);
			}
			
			CurrencyReward currencyReward = ShopItem.Reward as CurrencyReward;
			if (currencyReward != null && _currencyCountLabel != null) {
				// The space in the format is a literal, not a culture group separator, so 1500
				// shows as "1 500" and 1234567 as "1234 567".
				_currencyCountLabel.text = currencyReward.Currency.Value.ToString("# ###");
			}

			_priceLabel.text = ShopItem.ShopItemInfo.PriceUI;
		}
		
		/// <summary>
		/// Maps position to preset: index 3 uses lot4, index 4 uses lot5, and every other index
		/// uses lot1_3. For example, the fifth item (i = 4) gets lot5. The preset is applied before
		/// the base call.
		/// </summary>
		public override void SetIndex(int i, int count) {
			ShopItemPresets.TypeShopItemPresets type= ShopItemPresets.TypeShopItemPresets.lot1_3;
			if (i == 3) {
				type = ShopItemPresets.TypeShopItemPresets.lot4;
			}
			if (i == 4) {
				type = ShopItemPresets.TypeShopItemPresets.lot5;
			}
			ApplyPresets(GetPresets(type));
			base.SetIndex(i, count);
		}

		ShopItemPresets GetPresets(ShopItemPresets.TypeShopItemPresets typePresets) {
			// If no preset matches the type, the first configured preset is used instead; the
			// result is null only when the list is empty.
			ShopItemPresets findedPresets = _presetsBtn.Find(x => x.Type== typePresets);
			if (findedPresets == null && _presetsBtn.Count > 0) {
				findedPresets = _presetsBtn[0];
			}
			return findedPresets;
		}

		void ApplyPresets(ShopItemPresets presets) {
			// A null preset leaves the current styling as it is.
			if (presets == null) {
				return;
			}

			_curPreset = presets;
			_currencyCountLabel.effectColor = presets.ClShadowAwardLabel;
			_priceLabel.color = presets.ClPriceLabel;
			_buyButton.normalSprite = presets.NameBack;
			_buyButton.pressed = presets.ClBtnPressed;
		}
	}
}
