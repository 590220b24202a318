/// <summary>
/// Adds level, currency and energy counts to the app fields and is the base of the boost-used,
/// level-attempted, progress-closed, currency-purchase and energy-purchase events. Its constructor
/// sets Type to PuzzleEvent, which each of those subclasses then overwrites. Its override appends
/// level_number, number_of_currency and number_of_energy straight after the app fields, so subclass
/// keys always follow these three.
/// </summary>
public class MDAppPuzzleEventClass : MDAppEventClass
{

    public const string LEVEL_NUMBER_KEY = "level_number";
    public const string CURRENCY_NUMBER_KEY = "number_of_currency";
    public const string ENERGY_NUMBER_KEY = "number_of_energy";

    public MDAppPuzzleEventClass(long time, string appID, float version, string platform, string userID,
        string network, string country, GendersTypes gender, int age,
        int levelNumber, int currencyNumber, int energyNumber)
        : base(time, appID, version, platform, userID, network, country, gender, age)
    {
        Type = EventsTypes.PuzzleEvent;
        LevelNumber = levelNumber;
        CurrencyNumber = currencyNumber;
        EnergyNumber = energyNumber;
    }

    public int LevelNumber { get; protected set; }

    public int CurrencyNumber { get; protected set; }

    public int EnergyNumber { get; protected set; }

    protected override void FormJsonParametersList()
    {
        base.FormJsonParametersList();

        jsonParametersList.Add(FormJsonParameter(LEVEL_NUMBER_KEY, LevelNumber.ToString()));
        jsonParametersList.Add(FormJsonParameter(CURRENCY_NUMBER_KEY, CurrencyNumber.ToString()));
        jsonParametersList.Add(FormJsonParameter(ENERGY_NUMBER_KEY, EnergyNumber.ToString()));
    }
}
