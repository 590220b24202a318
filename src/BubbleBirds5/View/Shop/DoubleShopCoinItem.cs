/*
 * Declares a ShopCoinItem subclass with no members of its own, so all its behavior is inherited.
 */
namespace BubbleBirds5.View.Shop {
	public class DoubleShopCoinItem : ShopCoinItem{
	}
}
