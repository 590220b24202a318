/*
 * Declares a ShopCoinOfferItemBase subclass that adds nothing to its base.
 */
namespace BubbleBirds5.View.Shop {
	public class ShopCoinOfferItem : ShopCoinOfferItemBase {
	}
}
