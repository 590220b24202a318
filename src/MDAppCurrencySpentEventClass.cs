/// <summary>
/// Records in-game currency spent on a named purchase at a named place. Type is set after the base
/// constructor, so the AppEvent value set there is overwritten. When JsonStr is read, the override
/// chain first clears the list, then adds event_type and the app fields, and this override appends
/// name_of_purchase, place_of_purchase and currency_spent last. The amount is turned into a string
/// with ToString, so 25 is written as "currency_spent":"25", quoted.
/// </summary>
public class MDAppCurrencySpentEventClass : MDAppEventClass
{

    public const string PURCHASE_NAME_KEY = "name_of_purchase";
    public const string PURCHASE_PLACE_KEY = "place_of_purchase";
    public const string CURRENCY_SPENT_KEY = "currency_spent";

    public MDAppCurrencySpentEventClass(long time, string appID, float version, string platform, string userID,
        string network, string country, GendersTypes gender, int age,
        string purchaseName, string purchasePlace, int currencySpent)
        : base(time, appID, version, platform, userID, network, country, gender, age)
    {
        Type = EventsTypes.AppCurrencySpentEvent;
        PurchaseName = purchaseName;
        PurchasePlace = purchasePlace;
        CurrencySpent = currencySpent;
    }

    public string PurchaseName { get; protected set; }

    public string PurchasePlace { get; protected set; }

    public int CurrencySpent { get; protected set; }

    protected override void FormJsonParametersList()
    {
        base.FormJsonParametersList();

        jsonParametersList.Add(FormJsonParameter(PURCHASE_NAME_KEY, PurchaseName));
        jsonParametersList.Add(FormJsonParameter(PURCHASE_PLACE_KEY, PurchasePlace));
        jsonParametersList.Add(FormJsonParameter(CURRENCY_SPENT_KEY, CurrencySpent.ToString()));
    }
}
