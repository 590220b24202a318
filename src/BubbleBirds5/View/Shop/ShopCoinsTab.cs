/*
 * A coins tab that hands its item views to a ContentShopTable and has that table reposition them
 * when asked to lay out.
 */
namespace BubbleBirds5.View.Shop
{
	using System.Collections.Generic;

	public class ShopCoinsTab : ShopTab
	{
		[UnityEngine.SerializeField]
		private ContentShopTable _table;

		public override void SetItems(List<ShopItemView> items)
		{
			_table.SetItems(items);
		}

		public override void RepositionItems()
		{
			_table.Reposition();
		}
	}
}
