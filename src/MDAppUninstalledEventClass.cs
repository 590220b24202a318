/// <summary>
/// App-uninstalled event: the shared app fields pass through unchanged, and only Type is set, to
/// AppUninstalledEvent.
/// </summary>
public class MDAppUninstalledEventClass : MDAppEventClass
{
    public MDAppUninstalledEventClass(long time, string appID, float version, string platform, string userID,
        string network, string country, GendersTypes gender, int age)
        : base(time, appID, version, platform, userID, network, country, gender, age)
    {
        Type = EventsTypes.AppUninstalledEvent;
    }
}
