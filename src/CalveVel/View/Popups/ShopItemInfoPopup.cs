/*
 * A popup that shows the details of one shop item view. Show looks up the icon name by item ID
 * through ShopViewController, enlarges the sprite, fills in the description, name and price, logs
 * an analytics event and then shows the popup. The close button only invokes the callback passed
 * to Show and does not hide the popup itself. The buy button invokes that callback first and then
 * calls the item view's BuyButtonOnClick, so the purchase goes through the view's own event.
 */
namespace CalveVel.View.Popups
{
	using UnityEngine;
	using System;
	using CalveVel.Helpers;
	using BubbleBirds5.Controller.Shop;
	using BubbleBirds5.View.Shop;

	public class ShopItemInfoPopup : PopupAnimated
	{
		[SerializeField]
		private UIButton _closeButton;
		[SerializeField]
		private UISprite _itemSprite;
		[SerializeField]
		private UILabel _itemDescription;
		[SerializeField]
		private UILabel _itemName;
		[SerializeField]
		private UIButton _btnBuy;
		[SerializeField]
		private UILabel _lbPrice;

		private Action _closeCallback;
		private BubbleBirds5.View.Shop.ShopItemView _curItemView;

		public void Show(BubbleBirds5.View.Shop.ShopItemView itemView, string source, Action closeCallback)
		{
			_curItemView = itemView;
			_closeCallback = closeCallback;

			_itemSprite.spriteName = CalveVel.Helpers.Singleton.Singleton<ShopViewController>.Instance.GetNameIcon(itemView.ShopItem.ShopItemInfo.ID);
			_itemSprite.MakePixelPerfect();
			// MakePixelPerfect first resets the sprite to its native size, and then it is scaled
			// by 1.5 with the result truncated. For example, 100 by 81 becomes 150 by 121.
			_itemSprite.height = (int)(_itemSprite.height * 1.5f);
			_itemSprite.width = (int)(_itemSprite.width * 1.5f);
			_itemDescription.text = itemView.ShopItem.ShopItemInfo.Description;
			_itemName.text = itemView.ShopItem.ShopItemInfo.ShortDescription;
			_lbPrice.text = itemView.ShopItem.ShopItemInfo.PriceUI;

			CalveVel.Helpers.Singleton.PermanentSingleton<global::Controller.AnalyticsController>.Instance.LogItemDetailPresented(itemView.ShopItem.GetSKU(), source);

			base.Show();
		}

		public override void BeforeShow()
		{
			NGUITools.SetActive(gameObject, true);
		}

		private void Awake()
		{
			_closeButton.onClick.Add(new EventDelegate(CloseButtonOnClick));
			_btnBuy.onClick.Add(new EventDelegate(OnClickBuyBtn));
		}

		/// <summary>
		/// With no callback set, nothing happens and the popup stays open.
		/// </summary>
		private void CloseButtonOnClick()
		{
			if (_closeCallback != null)
			{
				_closeCallback();
			}
		}

		private void OnClickBuyBtn()
		{
			// The close callback runs before the purchase is triggered on the stored view.
			CloseButtonOnClick();
			if (_curItemView != null)
			{
				_curItemView.BuyButtonOnClick();
			}
		}
	}
}
