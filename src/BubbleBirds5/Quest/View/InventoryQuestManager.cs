/*
 * Builds a row of inventory item views for the quest window by cloning a hidden template view once
 * per item id in a fixed list. Initialize hides the template, then CreateInventoryItem copies it
 * under the grid, activates the copy and binds it to that item from the current profile's
 * inventory. Views accumulate in _Inventories, so calling Initialize a second time adds a second
 * set of views.
 */
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Helpers;
using Singleton = CalveVel.Helpers.Singleton;
using BubbleBirds5.Controller;

namespace BubbleBirds5.Quest.View
{
	public class InventoryQuestManager : MonoBehaviour
	{
		[SerializeField]
		private InventoryItemView _exampleInventory;
		[SerializeField]
		private UIGrid _gridInventory;

		[SerializeField]
		private List<InventoryItemView> _Inventories = new List<InventoryItemView>();

		public void Initialize()
		{
			// The template itself stays hidden, so only its clones appear in the grid.
			NGUITools.SetActive(_exampleInventory.gameObject, false);

			MetaGameConsts.InventoryItemId[] inventoriesIdForShow =
			{
				MetaGameConsts.InventoryItemId.Sprout,
				MetaGameConsts.InventoryItemId.Water,
				MetaGameConsts.InventoryItemId.Hammer,
				MetaGameConsts.InventoryItemId.Lumber,
				MetaGameConsts.InventoryItemId.Cocoa,
				MetaGameConsts.InventoryItemId.Berries,
				MetaGameConsts.InventoryItemId.EasterEgg
			};

			foreach (MetaGameConsts.InventoryItemId InventoryType in inventoriesIdForShow)
			{
				_Inventories.Add(CreateInventoryItem(InventoryType));
			}

			// Reposition runs once, after all clones exist, so the grid lays them out in the order
			// of the list above.
			_gridInventory.Reposition();
		}

		private InventoryItemView CreateInventoryItem(MetaGameConsts.InventoryItemId itemType)
		{
			GameObject newItemView = GameObject.Instantiate(_exampleInventory.gameObject,
				_gridInventory.transform);

			// A copy of the inactive template starts inactive too, so it has to be switched on
			// here.
			NGUITools.SetActive(newItemView.gameObject, true);
			InventoryItemView inventoryView = newItemView.GetComponent<InventoryItemView>();
			if (inventoryView != null)
			{
				inventoryView.Init(Singleton.PermanentSingleton<ProfileController>.Instance.Current.Inventory.GetItem(itemType));
			}

			return inventoryView;
		}
	}
}
