/// <summary>
/// App-closed event that keeps the shared app fields unchanged and only replaces Type, which the
/// base serializes as event_type.
/// </summary>
public class MDAppClosedEventClass : MDAppEventClass
{
    public MDAppClosedEventClass(long time, string appID, float version, string platform, string userID,
        string network, string country, GendersTypes gender, int age)
        : base(time, appID, version, platform, userID, network, country, gender, age)
    {
        Type = EventsTypes.AppClosedEvent;
    }
}
