/*
 * Declares a shop entry with an id, an IReward and ShopItemInfo. It is loaded from a string or a
 * JSONObject and written back through ToJSON.
 */
using Boomlagoon.JSON;

using BubbleBirds5.Controller.Shop;

using CalveVel.Model.Rewards;

namespace CalveVel.Model.Shop {
	/// <summary>
	/// Интерфейс для элемента из магазина.
	/// </summary>
	public interface IShopItem {
		string Id { get; }
		IReward Reward { get; }
		ShopItemInfo ShopItemInfo { get; set; }
		bool IsSales { get; set; }
		string KeyForAnalytics { get; }
		/// <summary>
		/// Untyped slot that the caller can set to any object.
		/// </summary>
		object DataObj { get; set; }
		string GetSKU();
		void Init(string str);
		void Init(JSONObject obj);

		JSONObject ToJSON();
	}
}
