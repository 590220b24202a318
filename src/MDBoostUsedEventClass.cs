/// <summary>
/// Records a boost used during a puzzle level: the boost type as free text plus the moves and
/// objectives still left. Type becomes BoostUsedEvent after the puzzle base constructor runs. On
/// serialization type_of_boost, moves_left and objectives_left follow event_type, the app fields
/// and the level, currency and energy counts. A boost type that starts with '[' and ends with ']',
/// such as "[1,2]", is written unquoted by FormJsonParameter; any other text is quoted.
/// </summary>
public class MDBoostUsedEventClass : MDAppPuzzleEventClass
{

    public const string BOOST_TYPE_KEY = "type_of_boost";
    public const string MOVES_LEFT_KEY = "moves_left";
    public const string OBJECTIVES_LEFT_KEY = "objectives_left";

    public MDBoostUsedEventClass(long time, string appID, float version, string platform, string userID,
        string network, string country, GendersTypes gender, int age,
        int levelNumber, int currencyNumber, int energyNumber,
        string boostType, int movesLeft, int objectivesLeft)
        : base(time, appID, version, platform, userID, network, country, gender, age,
        levelNumber, currencyNumber, energyNumber)
    {
        Type = EventsTypes.BoostUsedEvent;
        BoostType = boostType;
        MovesLeft = movesLeft;
        ObjectivesLeft = objectivesLeft;
    }

    public string BoostType { get; protected set; }

    public int MovesLeft { get; protected set; }

    public int ObjectivesLeft { get; protected set; }

    protected override void FormJsonParametersList()
    {
        base.FormJsonParametersList();

        jsonParametersList.Add(FormJsonParameter(BOOST_TYPE_KEY, BoostType));
        jsonParametersList.Add(FormJsonParameter(MOVES_LEFT_KEY, MovesLeft.ToString()));
        jsonParametersList.Add(FormJsonParameter(OBJECTIVES_LEFT_KEY, ObjectivesLeft.ToString()));
    }
}
