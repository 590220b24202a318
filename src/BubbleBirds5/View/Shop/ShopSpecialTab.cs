/*
 * A tab that shows a single item view placed under a fixed anchor.
 */
namespace BubbleBirds5.View.Shop
{
	using System.Collections.Generic;
	using UnityEngine;

	public class ShopSpecialTab : ShopTab
	{
		[SerializeField]
		private Transform _anchorSpecialItem;

		private ShopItemView _currentItem;

		public override void SetItems(List<ShopItemView> items)
		{
			// Only the first view is reparented and kept. Each extra view is logged as an error
			// and deactivated but left under its current parent.
			for (int i = 0; i < items.Count; i++)
			{
				if (i == 0)
				{
					_currentItem = items[i];
					_currentItem.transform.SetParent(_anchorSpecialItem);
				}
				else 
				{
					Debug.LogError(string.Format("Error add scpecial shop item {0} limit 1 element", items[i].ShopItem.Id));
					NGUITools.SetActive(items[i].gameObject, false);
				}
			}

			base.SetItems(items);
		}

		/// <summary>
		/// The kept item is snapped to the anchor's origin, and then the base method clears the
		/// dirty flag.
		/// </summary>
		public override void RepositionItems()
		{
			if (_currentItem != null)
			{
				_currentItem.transform.localPosition = Vector3.zero;
			}

			base.RepositionItems();
		}
	}
}
