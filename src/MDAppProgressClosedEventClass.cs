/// <summary>
/// Puzzle event with an extra progress value, typed AppProgressClosedEvent. Serialization appends
/// progress, as a quoted number string, after the app fields and the level, currency and energy
/// counts added by MDAppPuzzleEventClass.
/// </summary>
public class MDAppProgressClosedEventClass : MDAppPuzzleEventClass
{

    public const string PROGRESS_KEY = "progress";

    public MDAppProgressClosedEventClass(long time, string appID, float version, string platform, string userID,
        string network, string country, GendersTypes gender, int age,
        int levelNumber, int currencyNumber, int energyNumber, int progress)
        : base(time, appID, version, platform, userID, network, country, gender, age,
        levelNumber, currencyNumber, energyNumber)
    {
        Type = EventsTypes.AppProgressClosedEvent;
        Progress = progress;
    }

    public int Progress { get; protected set; }

    protected override void FormJsonParametersList()
    {
        base.FormJsonParametersList();

        jsonParametersList.Add(FormJsonParameter(PROGRESS_KEY, Progress.ToString()));
    }
}
