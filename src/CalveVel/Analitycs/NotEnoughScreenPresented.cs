/*
 * Describes the screen shown when the player lacks coins for something. The currency is fixed as
 * "coins"; the player's amount, the cost, type and name come from the caller. The level number is
 * read from the current profile when GetData runs.
 */
using System.Collections.Generic;
using BubbleBirds5.Controller;
using CalveVel.Helpers.Singleton;

namespace CalveVel.Analitycs
{
    public class NotEnoughScreenPresented : IAnalyticsDataProvider<object>
    {
        private readonly string _eventID;
        private readonly string _name;
        private readonly string _type;

        private int _coinsAmount;
        private int _cost;        

        public NotEnoughScreenPresented(string eventID, int coinsAmount, int cost, string type, string name)
        {
            _eventID = eventID;
            _coinsAmount = coinsAmount;
            _cost = cost;
            _type = type;
            _name = name;
        }

        public string EventId
        {
            get { return _eventID; }
        }

        /// <summary>
        /// Amount and cost are fixed at construction, so they describe the moment the screen
        /// opened; only the level is read live.
        /// </summary>
        public Dictionary<string, object> GetData()
        {
            return new Dictionary<string, object>
            {
                {"currency", "coins"},
                {"amount", _coinsAmount},               
                {"cost", _cost},
                {"level_number", ProfileController.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber},
                {"type", _type},
                {"name", _name}
            };
        }

        public static NotEnoughScreenPresented Create(string eventID, int coinsAmount, int cost, string type, string name)
        {
            return new NotEnoughScreenPresented(eventID, coinsAmount, cost, type, name);
        }
    }
}
