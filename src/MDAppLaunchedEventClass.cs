/// <summary>
/// App-launched event with the shared app fields unchanged; only Type differs, serialized as
/// AppLaunchedEvent.
/// </summary>
public class MDAppLaunchedEventClass : MDAppEventClass
{
    public MDAppLaunchedEventClass(long time, string appID, float version, string platform, string userID,
        string network, string country, GendersTypes gender, int age)
        : base(time, appID, version, platform, userID, network, country, gender, age)
    {
        Type = EventsTypes.AppLaunchedEvent;
    }
}
