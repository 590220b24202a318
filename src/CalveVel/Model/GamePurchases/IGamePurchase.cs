/*
 * Declares a purchase that pairs an IReward with a GameCurrency cost. It is built from a string or
 * a JSONObject, written back through ToJSON and copied through Clone. Only Name can be set.
 */
using Boomlagoon.JSON;

using CalveVel.Model.Currency;
using CalveVel.Model.Rewards;

namespace CalveVel.Model.GamePurchases {
    public interface IGamePurchase {
        IReward Reward { get; }
        GameCurrency Cost { get; }
        string Name { get; set; }
        string ID { get; }
        string PurchaseType { get; }

        void Init(string str);
        void Init(JSONObject obj);

        JSONObject ToJSON();
        IGamePurchase Clone();
    }
}
