using System.Collections.Generic;

using Boomlagoon.JSON;

using BubbleBirds5.Controller.Shop;

using CalveVel.Model.Currency;

namespace CalveVel.Model.Rewards {
    /// <summary>
    /// Интерфейс реализuyj механизм вознаграждения за выполнения действия (можно реализовать подарок и т.д.)
    /// </summary>
    public interface IReward {
        string ID { get; }
        string AnalyticInfo { get; }
        int AnalyticAmountBought { get; }

        /// <summary>
        /// A single reward can bundle several BaseReward entries.
        /// </summary>
        List<BaseReward> Rewards { get; }
        /// <summary>
        /// Получить новый объект с теми же данными
        /// </summary>
        IReward Clone();

        /// <summary>
        /// Both Init overloads read the same data, one from a raw JSON string and one already
        /// parsed, and ToJSON should round-trip it.
        /// </summary>
        void Init(string json);
        void Init(JSONObject jsonObject);

        JSONObject ToJSON();
    }
}
