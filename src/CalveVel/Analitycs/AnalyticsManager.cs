/*
 * Declares the analytics contracts: an enum of three analytics kinds, a manager that stores and
 * fetches IAnalyticsWrapper instances by that enum and either sends an event to one kind or
 * broadcasts it, and two generic helpers whose dictionary value type the implementer chooses.
 */
using System.Collections.Generic;
using CalveVel.Helpers;

namespace CalveVel.Analitycs
{
    public enum AnalyticsType
    {
        Infinario,
        Appsflyer,
        Inga,
    }

    public interface IAnalyticsManager
    {
        void AddWrapper(IAnalyticsWrapper manager, AnalyticsType aType);
        IAnalyticsWrapper GetWrapper(AnalyticsType aType);
        void SendEvent(string eventId, Dictionary<string, object> eventParams, AnalyticsType aType);
        void BroadcastEvent(string eventId, Dictionary<string, object> eventParams);
    }

    public interface IAnalyticsEventLogger<T>
    {
        void LogEvent(string eventId, Dictionary<string, T> parameters); 
    }
   
    public interface IAnalyticsDataProvider<T>
    {
        string EventId { get;}
        Dictionary<string, T> GetData();
    }


}
