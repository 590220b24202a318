/*
 * Event payload that carries only its id, with GetData returning null. GetPrizeNumber keeps a
 * running prize counter in ObscuredPrefs under "PrizeNumber".
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

namespace CalveVel.Analitycs
{
    public class MetagameQuestPrize : IAnalyticsDataProvider<object>
    {
        private const string QUEST_PRIZE_NUMBER_KEY = "PrizeNumber";
        
        private readonly string _eventID;
        
        private int _prizeNumber;
        
        public MetagameQuestPrize(string eventID)
        {
            _eventID = eventID;
        }

        public string EventId
        {
            get { return _eventID; }
        }

        public Dictionary<string, object> GetData()
        {
            return null;
        }

        public static MetagameQuestPrize Create(string eventID)
        {
            return new MetagameQuestPrize(eventID);
        }

        /// <summary>
        /// Reads the counter, adds one and writes it back before returning, so each call advances
        /// the stored count; the first call on an empty store returns 1.
        /// </summary>
        private int GetPrizeNumber()
        {
            int number = ObscuredPrefs.GetInt(QUEST_PRIZE_NUMBER_KEY, 0);
            number++;
            ObscuredPrefs.SetInt(QUEST_PRIZE_NUMBER_KEY, number);
            return number;
        }
    }
}
