/*
 * Builds an object-valued purchase payload with location, name, type, total coins spent, coin
 * balance before and after, amount bought, last level, build version and session count. The caller
 * supplies the balance before. The balance after, the level and the session count are read when
 * GetData runs, so the purchase must already be charged by then for the before and after balances
 * to differ.
 */
using System.Collections.Generic;
using BubbleBirds5.Controller;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.GamePurchases;


namespace CalveVel.Analitycs
{
    public class GamePurchaseInfinario : IAnalyticsDataProvider<object>
    {
        private readonly string _eventID;

        private readonly IGamePurchase _gamePurchase;
        private readonly string _gamePlace;
        private float _balanceBefore;
        private int _count;

        public GamePurchaseInfinario(string eventID, IGamePurchase gamePurchase, string gamePlace, float balanceBefore,int count = 1)
        {
            _eventID = eventID;
            _gamePurchase = gamePurchase;
            _gamePlace = gamePlace;
            _balanceBefore = balanceBefore;
            _count = count;
        }

        public string EventId => _eventID;

        /// <summary>
        /// Reports coins spent as unit cost times count; for example, cost 50 and count 3 give 150,
        /// and count defaults to 1.
        /// </summary>
        public Dictionary<string, object> GetData()
        {
            return new Dictionary<string, object>
            {
                {"location", _gamePlace},
                {"name", _gamePurchase.Name},
                {"type", _gamePurchase.PurchaseType},
                {"coins_spent", _gamePurchase.Cost.Value * _count},
                {"coins_balance_after", ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value},
                {"coins_balance_before", _balanceBefore},
                {"amount_bought", _count},
                {"level_number", ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber},
                {"game_version", BundleConsts.BUNDLE_VERSION},
                {"session_number", PlayerPrefs.GetInt("total_sessions", 0)} //количество сессий пользователя
            };
        }

        public static GamePurchaseInfinario Create(string eventID, IGamePurchase gamePurchase, string gamePlace, float balanceBefore, int count = 1)
        {
            return new GamePurchaseInfinario(eventID, gamePurchase, gamePlace, balanceBefore, count);
        }
    }
}
