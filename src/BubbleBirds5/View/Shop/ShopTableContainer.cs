/*
 * Places item views into a grid of rowPlace by columnPlace cells, with nested containers tried
 * first. TryAddItem offers the item to each child in list order and falls back to this container's
 * own grid. Init, ClearTable and RefreshTable each recurse into the children. ClearTable rebuilds
 * the grid from the serialized sizes, and RefreshTable repositions the children before this
 * UITable.
 */
namespace BubbleBirds5.View.Shop
{
	using System.Collections.Generic;
	using UnityEngine;

	public class ShopTableContainer : MonoBehaviour
	{
		[SerializeField]
		private UITable _curTable;
		[SerializeField]
		private int columnPlace = 3;
		[SerializeField]
		private int rowPlace = 1;

		[SerializeField]
		private List<ShopTableContainer> _containers = new List<ShopTableContainer>();

		/// <summary>
		/// The grid starts as 1 by 3 whatever the serialized sizes are; ClearTable replaces it with
		/// a rowPlace by columnPlace grid.
		/// </summary>
		private ShopItemView[,] _tablePlace = new ShopItemView[1, 3];

		public void Init()
		{
			foreach (var t in _containers)
			{
				t.Init();
			}
		}

		public void RefreshTable()
		{
			foreach (var t in _containers)
			{
				t.RefreshTable();
			}
			_curTable.Reposition();
			_curTable.repositionNow = true;
		}

		public bool TryAddItem(ShopItemView item)
		{
			foreach (var container in _containers)
			{
				if (container.TryAddItem(item))
				{
					return true;
				}
			}
			return TryAddToCurrentTable(item);
		}

		public void ClearTable()
		{
			_tablePlace = new ShopItemView[rowPlace, columnPlace];
			for (int row = 0; row < rowPlace; row++)
			{
				for (int col = 0; col < columnPlace; col++)
				{
					_tablePlace[row, col] = null;
				}
			}
			foreach (var container in _containers)
			{
				container.ClearTable();
			}
		}

		/// <summary>
		/// Unity calls Reset in the editor when the component is added or reset; it takes the
		/// UITable from the same object.
		/// </summary>
		private void Reset()
		{
			_curTable = GetComponent<UITable>();
		}

		/// <summary>
		/// A first-fit scan: row by row, it takes the leftmost free cell from which SizeColumn
		/// cells are all free. With 3 columns, cell 0 taken and a 2-wide item, the item lands in
		/// cells 1 and 2. A 3-wide item in that row runs past the edge, the break skips the rest of
		/// the row, and the scan moves to the next row.
		/// </summary>
		private bool TryAddToCurrentTable(ShopItemView item)
		{
			bool tempFlagSucces = false;

			int tempSelectedRow = 0;
			int tempBeginIndex = 0;

			for (int row = 0; row < rowPlace; row++)
			{
				for (int col = 0; col < columnPlace; col++)
				{
					if (_tablePlace[row, col] == null)
					{
						int toIndex = col + item.SizeColumn;
						if (toIndex <= columnPlace)
						{
							bool tempFlag = true;
							for (int ind = col; ind < toIndex; ind++)
							{
								if (_tablePlace[row, ind] != null)
								{
									tempFlag = false;
									break;
								}
							}
							if (tempFlag)
							{
								tempFlagSucces = true;
								tempSelectedRow = row;
								tempBeginIndex = col;
								break;
							}
						}
						else
						{
							break;
						}
					}
				}
				if (tempFlagSucces)
				{
					break;
				}
			}

			if (tempFlagSucces)
			{
				// The same reference is stored in every covered cell, so later scans treat the
				// whole span as taken.
				for (int ind = tempBeginIndex; ind < tempBeginIndex + item.SizeColumn; ind++)
				{
					_tablePlace[tempSelectedRow, ind] = item;
				}
				item.transform.SetParent(_curTable.transform);
			}

			return tempFlagSucces;
		}
	}
}
