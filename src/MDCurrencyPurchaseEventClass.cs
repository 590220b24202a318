/// <summary>
/// Records a purchase of in-game currency within the puzzle flow, with a free-text purchase type
/// and a progress value. Type is set to CurrencyPurchaseEvent. Serialization appends
/// type_of_purchase and progress after the puzzle fields; progress becomes a quoted integer string,
/// so 40 gives "progress":"40".
/// </summary>
public class MDCurrencyPurchaseEventClass : MDAppPuzzleEventClass
{

    public const string PURCHASE_TYPE_KEY = "type_of_purchase";
    public const string PROGRESS_KEY = "progress";

    public MDCurrencyPurchaseEventClass(long time, string appID, float version, string platform, string userID,
        string network, string country, GendersTypes gender, int age,
        int levelNumber, int currencyNumber, int energyNumber,
        string purchaseType, int progress)
        : base(time, appID, version, platform, userID, network, country, gender, age,
        levelNumber, currencyNumber, energyNumber)
    {
        Type = EventsTypes.CurrencyPurchaseEvent;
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
