/*
 * Base view for a shop item. It holds the IShopItem, exposes the number of columns a table layout
 * must reserve, and raises BuyButtonClicked with itself after a tap sound. SetShopItem stores the
 * item and then calls the virtual RefreshUI, so subclasses redraw from ShopItem.
 */
namespace BubbleBirds5.View.Shop
{
	using System;
	using UnityEngine;
	using CalveVel.Model.Shop;
	using CalveVel.Helpers;
	using Controller;

	/// <summary>
	/// Базовый класс View для ShopItem
	/// </summary>
	public class ShopItemView : MonoBehaviour
	{
		/// <summary>
		/// ShopTableContainer reserves this many adjacent cells in one row for the item.
		/// </summary>
		[SerializeField]
		private int _sizeColumn = 1;
		public event Action<ShopItemView> BuyButtonClicked;

		public int SizeColumn
		{
			get
			{
				return _sizeColumn;
			}
		}

		public IShopItem ShopItem
		{
			get
			{
				return _shopItem;
			}

			private set
			{
				_shopItem = value;
			}
		}

		private IShopItem _shopItem;

		public virtual void SetShopItem(IShopItem item)
		{
			ShopItem = item;
			RefreshUI();
		}

		public virtual void OnInit()
		{

		}

		/// <summary>
		/// Обновление View
		/// </summary>
		public virtual void RefreshUI()
		{
		}

		public virtual void SetIndex(int i, int count)
		{
		}

		/// <summary>
		/// This method is public so that code other than a button can start a purchase, for example
		/// ShopItemInfoPopup's buy button.
		/// </summary>
		public void BuyButtonOnClick()
		{
			CalveVel.Helpers.Singleton.PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.TapButton, 1f, 1f, -1);

			if (BuyButtonClicked != null)
			{
				BuyButtonClicked(this);
			}
		}
	}
}
