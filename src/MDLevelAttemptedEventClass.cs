/// <summary>
/// Records one attempt at a puzzle level: result code, boosts used, moves left, per-objective
/// counts left, stars earned and moves bought. Type is set to LevelAttemptedEvent after the puzzle
/// base constructor. On serialization its keys follow event_type, the app fields and the puzzle
/// counts. The objectives array is joined with commas and wrapped in square brackets, so {3,0,1}
/// becomes "[3,0,1]" and an empty array "[]". FormJsonParameter sees the brackets and writes that
/// value unquoted as a JSON array, while every other number here is a quoted string. ObjectivesLeft
/// must not be null, since the foreach over it would throw.
/// </summary>
public class MDLevelAttemptedEventClass : MDAppPuzzleEventClass
{

    public const string RESULTS_KEY = "result";
    public const string BOOST_USED_KEY = "boosts_used";
    public const string MOVES_LEFT_KEY = "moves_left";
    public const string OBJECTIVES_LEFT_KEY = "objectives_left";
    public const string STARS_NUMBER_KEY = "number_of_stars";
    public const string MOVES_BOUGHT_KEY = "moves_bought";

    public MDLevelAttemptedEventClass(long time, string appID, float version, string platform, string userID,
        string network, string country, GendersTypes gender, int age,
        int levelNumber, int currencyNumber, int energyNumber,
        int results, int boostsUsed, int movesLeft, int[] objectivesLeft, int starsNumber, int movesBought)
        : base(time, appID, version, platform, userID, network, country, gender, age,
        levelNumber, currencyNumber, energyNumber)
    {
        Type = EventsTypes.LevelAttemptedEvent;
        Results = results;
        BoostsUsed = boostsUsed;
        MovesLeft = movesLeft;
        ObjectivesLeft = objectivesLeft;
        StarsNumber = starsNumber;
        MovesBought = movesBought;
    }

    public int Results { get; protected set; }

    public int BoostsUsed { get; protected set; }

    public int MovesLeft { get; protected set; }

    public int[] ObjectivesLeft { get; protected set; }

    public int StarsNumber { get; protected set; }

    public int MovesBought { get; protected set; }

    protected override void FormJsonParametersList()
    {
        base.FormJsonParametersList();

        jsonParametersList.Add(FormJsonParameter(RESULTS_KEY, Results.ToString()));
        jsonParametersList.Add(FormJsonParameter(BOOST_USED_KEY, BoostsUsed.ToString()));
        jsonParametersList.Add(FormJsonParameter(MOVES_LEFT_KEY, MovesLeft.ToString()));

        string objectivesLeftStr = string.Empty;

        foreach (int objectiveLeft in ObjectivesLeft)
        {
            objectivesLeftStr = string.Format("{0},{1}", objectivesLeftStr, objectiveLeft);
        }

        jsonParametersList.Add(FormJsonParameter(OBJECTIVES_LEFT_KEY, string.Format("[{0}]", objectivesLeftStr.Length > 0 ? objectivesLeftStr.Substring(1) : string.Empty)));
        jsonParametersList.Add(FormJsonParameter(STARS_NUMBER_KEY, StarsNumber.ToString()));
        jsonParametersList.Add(FormJsonParameter(MOVES_BOUGHT_KEY, MovesBought.ToString()));
    }
}
