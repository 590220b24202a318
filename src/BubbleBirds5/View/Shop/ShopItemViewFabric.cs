/*
 * Builds shop item views from prefabs. Initialize loads every ShopItemView prefab found under the
 * Resources folder "Shop", and it must run before CreateItemView; otherwise the list is empty and
 * every lookup fails. A prefab is chosen by matching its exact runtime type to the item's
 * TypeView.
 */
namespace BubbleBirds5.View.Shop
{
	using System.Collections.Generic;
	using UnityEngine;
	using CalveVel.Model.Shop;

	public class ShopItemViewFabric : MonoBehaviour, IShopItemViewFabric
	{
		private List<ShopItemView> _allTypeView = new List<ShopItemView>();
		private bool _enableLog;

		public void Initialize()
		{
			_allTypeView.Clear();
			_allTypeView.AddRange(Resources.LoadAll<ShopItemView>("Shop"));
		}

		public ShopItemView CreateItemView(IShopItem shopItem, Transform parent)
		{
			// The type must match exactly, so a subclass never matches its base type. If several
			// prefabs share a type, the first one loaded wins.
			var prefab = _allTypeView.Find(x => x.GetType() == shopItem.ShopItemInfo.TypeView);
			if (prefab == null)
			{
				// The error is logged but not thrown, and the method goes on to return null.
				Debug.LogException(new System.Exception(string.Format("Don`t create ShopItemView {0} ! Type {1} not find!", shopItem.Id, shopItem.ShopItemInfo.TypeView)));
			}

			ShopItemView tempReturn = null;
			if (prefab != null)
			{
				var tempView = GameObject.Instantiate(prefab.gameObject, parent);
				if (tempView != null)
				{
					// The sort order is padded to two digits, so a SortOrder of 3 gives a name
					// beginning "03_ShopItem_".
					tempView.name = string.Format("{0:00}_ShopItem_{1}", shopItem.ShopItemInfo.SortOrder, shopItem.Id);
					tempReturn = tempView.GetComponent<ShopItemView>();
				}
			}

			if (_enableLog)
			{
				Debug.LogFormat("CreateItemView {0} : {1}", shopItem.Id, tempReturn);
			}

			return tempReturn;
		}

		/// <summary>
		/// Returns true only when the view exists and its exact type equals the item's TypeView.
		/// </summary>
		public bool IsCorrectView(ShopItemView view, IShopItem shopItem)
		{
			if (view == null)
			{
				return false;
			}

			return view.GetType() == shopItem.ShopItemInfo.TypeView;
		}
	}
}
