/*
 * Declares a subclass of ShopCoinOfferItemBase that adds no members, so everything it does comes
 * from that base class.
 */
using BubbleBirds5.Events;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Shop;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.Rewards;
using CalveVel.Model.Shop;

namespace BubbleBirds5.View.Shop
{
	public class DoubleShopCoinOfferItem : ShopCoinOfferItemBase
	{
	}
}
