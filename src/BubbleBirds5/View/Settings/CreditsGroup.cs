/*
 * A titled group of credits lines built from a list of names, with each line spawned from a prefab
 * into a table. SetItems destroys the group's earlier items, adds one line per name and then
 * repositions the table.
 */
using System.Collections.Generic;

using UnityEngine;

namespace BubbleBirds5.View.Settings
{
	public class CreditsGroup : MonoBehaviour
	{
		[SerializeField]
		private UILabel _titleLabel;
		[SerializeField]
		private UITable _itemsTable;

		private List<CreditsItem> _items;

		public string Name
		{
			get
			{
				return _titleLabel.text;
			}
			set
			{
				_titleLabel.text = value;
			}
		}

		public void SetItems(string[] names, CreditsItem creditsItemPrefab, ref int startIndex)
		{
			if (_items == null)
			{
				_items = new List<CreditsItem>();
			}
			else
			{
				var count = _items.Count;
				for (int i = 0; i < count; i++)
				{
					DestroyImmediate(_items[i].gameObject);
				}
			}

			var namesCount = names.Length;
			for (int i = 0; i < namesCount; i++)
			{
				var go = NGUITools.AddChild(_itemsTable.gameObject, creditsItemPrefab.gameObject);
				var item = go.GetComponent<CreditsItem>();
				item.Name = names[i];
				item.Index = startIndex;
				// The sign flips after each line, and startIndex is passed by ref, so the
				// alternation carries across groups. Starting at 1, three names get 1, -1 and 1,
				// and the next group starts at -1.
				startIndex *= -1;
				_items.Add(item);
			}

			_itemsTable.Reposition();
		}
	}
}
