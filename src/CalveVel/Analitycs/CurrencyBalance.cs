/*
 * Builds the parameters of a currency balance event. The constructor stores the coin and energy
 * counts given by the caller. GetData later reads the live balance of the chosen currency and
 * reports the difference as the amount, along with the stored counts, the latest level number and
 * the build version. GetData therefore gives a non-zero amount only if the balance changed after
 * construction.
 */
using System.Collections.Generic;
using BubbleBirds5.Controller;
using BubbleBirds5.Energy.Logic;
using static CalveVel.Analitycs.EventConsts;
using CalveVel.Helpers.Singleton;

namespace CalveVel.Analitycs
{
    public class CurrencyBalance : IAnalyticsDataProvider<object>
    {
        private readonly string _eventID;
        private readonly CurrencyBalanceEvent.CurrencyType _currencyType;
        private readonly CurrencyBalanceEvent.BalanceType _balanceType;
        private readonly CurrencyBalanceEvent.SourceType _sourceType;

        /// <summary>
        /// Recomputed on each GetData call for coin and energy; for any other currency type it
        /// keeps its last value, which is 0 before the first call.
        /// </summary>
        private int _amount;
        private int _numberOfCoins;
        private int _numberOfEnergy;

        public CurrencyBalance(string eventID,
            CurrencyBalanceEvent.CurrencyType currencyType,
            CurrencyBalanceEvent.BalanceType balanceType,
            CurrencyBalanceEvent.SourceType sourceType,
            int numberOfCoins,
            int numberOfEnergy)
        {
            _eventID = eventID;
            _currencyType = currencyType;
            _balanceType = balanceType;
            _sourceType = sourceType;
            _numberOfCoins = numberOfCoins;
            _numberOfEnergy = numberOfEnergy;
        }

        public string EventId => _eventID;

        public Dictionary<string, object> GetData()
        {
            var currencyType = _currencyType.ToString();
            var balanceType = _balanceType.ToString();
            var sourceType = _sourceType.ToString();

            // For coins, the amount is the live gold balance cast to int minus the stored count;
            // for example, 130 now and 100 stored gives 30, and spending gives a negative amount.
            if (_currencyType == CurrencyBalanceEvent.CurrencyType.coin)
            {
                var numberOfCoins = (int) ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value;
                _amount = numberOfCoins - _numberOfCoins;
            }
                
            else if (_currencyType == CurrencyBalanceEvent.CurrencyType.energy)
            {
                // Energy uses the same subtraction against the stored energy count.
                var numberOfCoins = EnergyController.Instance.Energy;
                _amount = numberOfCoins - _numberOfEnergy;
            }

            // Reads the level number from the last location level in the current profile's
            // progress at call time.
            var levelNumber = ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber;
            
            return new Dictionary<string, object>()
            {
                {"currency", currencyType},
                {"balance", balanceType},
                {"amount", _amount},
                {"source", sourceType},
                {"level_number", levelNumber},
                {"number_of_coins", _numberOfCoins},
                {"number_of_energy", _numberOfEnergy},
                {"game_version", BundleConsts.BUNDLE_VERSION}
            };
        }

        public static CurrencyBalance Create(string eventID,
            CurrencyBalanceEvent.CurrencyType currencyType,
            CurrencyBalanceEvent.BalanceType balanceType,
            CurrencyBalanceEvent.SourceType sourceType,
            int numberOfCoins,
            int numberOfEnergy)
        {
            return new CurrencyBalance(eventID, currencyType, balanceType, sourceType, numberOfCoins, numberOfEnergy);
        }
    }
}
