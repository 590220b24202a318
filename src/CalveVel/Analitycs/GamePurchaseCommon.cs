/*
 * Turns a purchase made with in-game currency into three string parameters: the amount spent, the
 * place of purchase and the purchase name.
 */
using System.Collections.Generic;
using CalveVel.Model.GamePurchases;

namespace CalveVel.Analitycs
{
    public class GamePurchaseCommon : IAnalyticsDataProvider<string>
    {
        private readonly string _eventID;

        private readonly IGamePurchase _gamePurchase;
        private readonly string _gamePlace;

        public GamePurchaseCommon(string eventID, IGamePurchase gamePurchase, string gamePlace)
        {
            _eventID = eventID;
            _gamePurchase = gamePurchase;
            _gamePlace = gamePlace;
        }

        public string EventId => _eventID;

        /// <summary>
        /// Cost is formatted with "G", the general numeric format of the current culture, so 150
        /// becomes "150" and fractional values use that culture's decimal separator.
        /// </summary>
        public Dictionary<string, string> GetData()
        {
            return new Dictionary<string, string>()
            {                
                {"currency_spent", _gamePurchase.Cost.Value.ToString("G")},
                {"place_of_purchase", _gamePlace},
                {"name_of_purchase", _gamePurchase.Name}
            };
        }

        public static GamePurchaseCommon Create(string eventID, IGamePurchase gamePurchase, string gamePlace)
        {
            return new GamePurchaseCommon(eventID, gamePurchase, gamePlace);
        }
    }
}
