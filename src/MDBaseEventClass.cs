/// <summary>
/// Adds an event type and a time, stored as the given value times 1000 (5 becomes 5000); its
/// override adds only event_type, written as the enum name.
/// </summary>
public class MDBaseEventClass : MDEventClass
{

    public const string EVENT_TYPE_KEY = "event_type";
    public const string TIME_STAMP_KEY = "timestamp";

    public MDBaseEventClass(long time)
    {
        Type = EventsTypes.None;
        Time = time * 1000;
    }

    public EventsTypes Type { get; protected set; }

    public long Time { get; protected set; }

    protected override void FormJsonParametersList()
    {
        base.FormJsonParametersList();

        jsonParametersList.Add(FormJsonParameter(EVENT_TYPE_KEY, Type.ToString()));
    }
}
