/// <summary>
/// Records an energy purchase during the puzzle flow, with a free-text purchase type and progress
/// value, typed EnergyPurchaseEvent. Its type_of_purchase and progress keys come last, after the
/// puzzle counts; progress is written quoted, so 7 gives "progress":"7", while a bracketed purchase
/// type would be left bare.
/// </summary>
public class MDEnergyPurchaseEventClass : MDAppPuzzleEventClass
{

    public const string PURCHASE_TYPE_KEY = "type_of_purchase";
    public const string PROGRESS_KEY = "progress";

    public MDEnergyPurchaseEventClass(long time, string appID, float version, string platform, string userID,
        string network, string country, GendersTypes gender, int age,
        int levelNumber, int currencyNumber, int energyNumber,
        string purchaseType, int progress)
        : base(time, appID, version, platform, userID, network, country, gender, age,
        levelNumber, currencyNumber, energyNumber)
    {
        Type = EventsTypes.EnergyPurchaseEvent;
        PurchaseType = purchaseType;
        Progress = progress;
    }

    public string PurchaseType { get; protected set; }

    public int Progress { get; protected set; }

    protected override void FormJsonParametersList()
    {
        base.FormJsonParametersList();

        jsonParametersList.Add(FormJsonParameter(PURCHASE_TYPE_KEY, PurchaseType));
        jsonParametersList.Add(FormJsonParameter(PROGRESS_KEY, Progress.ToString()));
    }
}
