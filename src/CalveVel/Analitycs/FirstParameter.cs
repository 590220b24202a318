/*
 * Holds two payload builders for boost-use events. BoostUsed sends string values: the boost type
 * and the level number as plain digits. BoostUsedAdvanced sends object values, where the level,
 * moves, boost name, item type, stock and objectives are fixed when it is built. Its energy and
 * coins are read from the current profile each time GetData runs, and the build version is added
 * alongside them.
 */
using System.Collections.Generic;
using BubbleBirds5.Controller;
using CodeStage.AntiCheat.ObscuredTypes;
using CalveVel.Helpers.Singleton;

namespace CalveVel.Analitycs
{
    public class BoostUsed : IAnalyticsDataProvider<string>
    {
        private readonly BubbleBirds5.Model.Level.Level _level;
        private readonly string _boostType;
        private readonly string _eventId;

        public BoostUsed(BubbleBirds5.Model.Level.Level level, string boostType, string eventId)
        {
            _level = level;
            _boostType = boostType;
            _eventId = eventId;
        }

        public string EventId => _eventId;

        /// <summary>
        /// The "D" format writes the integer as decimal digits only; for example, 12 becomes "12",
        /// with a minus sign for negatives.
        /// </summary>
        public Dictionary<string, string> GetData()
        {
            return new Dictionary<string, string>
            {
                {"type_of_boost", _boostType},
                {"level_number", _level.LevelNumber.ToString("D")}
            };
        }

        public static BoostUsed Create(BubbleBirds5.Model.Level.Level level, string boostType, string eventId)
        {
            return new BoostUsed(level, boostType, eventId);
        }
    }
    
    public class BoostUsedAdvanced : IAnalyticsDataProvider<object>
        {
            private readonly string _eventID;
            private readonly BubbleBirds5.Model.Level.Level _level;
            private readonly string _boostType;
            private readonly string _itemType;
            
            /// <summary>
            /// Counts captured by the caller at the moment of use; GetData reports them unchanged.
            /// </summary>
            private int _movesLeft;
            private int _objectivesLeft;
            private int _boostsCount;

            /// <summary>
            /// Parameter order differs from field order: boostsCount comes before objectivesLeft,
            /// so callers must pass them in that order.
            /// </summary>
            public BoostUsedAdvanced( string eventId, BubbleBirds5.Model.Level.Level level, string boostType, string itemType, int movesLeft, int boostsCount, int objectivesLeft)
            {
                _eventID = eventId;
                _level = level;
                _boostType = boostType;
                _itemType = itemType;
                _movesLeft = movesLeft;
                _boostsCount = boostsCount;
                _objectivesLeft = objectivesLeft;
            }

            public string EventId => _eventID;

            /// <summary>
            /// Energy and coins are read here rather than at construction, so they reflect the
            /// profile at the time this dictionary is built.
            /// </summary>
            public Dictionary<string, object> GetData()
            {
             return new Dictionary<string, object>
             {
                 {"level_number", _level.LevelNumber},
                 {"moves_left", _movesLeft},
                 {"name", _boostType},
                 {"item_type", _itemType},
                 {"number_in_player_bank", _boostsCount},
                 {"number_of_energy", ProfileController.Instance.Current.Energy.Value},
                 {"coins", ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value},
                 {"objectives_left", _objectivesLeft},
                 {"game_version", BundleConsts.BUNDLE_VERSION}
             };
            }

            public static BoostUsedAdvanced Create(string eventId, BubbleBirds5.Model.Level.Level level, string boostType, string itemType, int movesLeft, int boostsCount, int objectivesLeft)
            {
                return new BoostUsedAdvanced(eventId, level, boostType, itemType, movesLeft, boostsCount, objectivesLeft);
            }
        }
}
