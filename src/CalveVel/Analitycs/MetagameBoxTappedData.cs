/*
 * Payload for an event that carries only its id. GetData returns null instead of a dictionary, so
 * the logger receives no parameters.
 */
using System.Collections.Generic;

namespace CalveVel.Analitycs
{
    public class MetagameBoxTappedData : IAnalyticsDataProvider<object>
    {
        private readonly string _eventID;
        
        public MetagameBoxTappedData(string eventID)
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

        public static MetagameBoxTappedData Create(string eventID)
        {
            return new MetagameBoxTappedData(eventID);
        }

    }
}
