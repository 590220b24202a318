/// <summary>
/// App-installed event that carries the shared app fields and only swaps Type, so event_type reads
/// AppInstalledEvent.
/// </summary>
public class MDAppInstalledEventClass : MDAppEventClass
{
    public MDAppInstalledEventClass(long time, string appID, float version, string platform, string userID,
        string network, string country, GendersTypes gender, int age)
        : base(time, appID, version, platform, userID, network, country, gender, age)
    {
        Type = EventsTypes.AppInstalledEvent;
    }
}
