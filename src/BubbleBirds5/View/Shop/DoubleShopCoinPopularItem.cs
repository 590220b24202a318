/*
 * Popular variant of the double coin shop item that shrinks its icon to 90% after each refresh.
 */
using BubbleBirds5.Controller.Shop;
using UnityEngine;

namespace BubbleBirds5.View.Shop
{
	public class DoubleShopCoinPopularItem : DoubleShopCoinItem
	{
		public override void RefreshUI()
		{
			base.RefreshUI();
			_iconSprite.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
		}
	}
}
