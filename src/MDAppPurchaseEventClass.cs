/// <summary>
/// Records a real-money purchase: its name, place and amount spent. Type replaces the AppEvent
/// value set by the base constructor. On serialization the inherited chain clears the list and adds
/// event_type and the app fields, then this override appends name_of_purchase, place_of_purchase
/// and money_spent. The float amount is written with ToString and quoted, so 4.99 becomes "4.99"
/// under a culture that uses a dot as the decimal separator.
/// </summary>
public class MDAppPurchaseEventClass : MDAppEventClass
{

    public const string PURCHASE_NAME_KEY = "name_of_purchase";
    public const string PURCHASE_PLACE_KEY = "place_of_purchase";
    public const string MONEY_SPENT_KEY = "money_spent";

    public MDAppPurchaseEventClass(long time, string appID, float version, string platform, string userID,
        string network, string country, GendersTypes gender, int age,
        string purchaseName, string purchasePlace, float moneySpent)
        : base(time, appID, version, platform, userID, network, country, gender, age)
    {
        Type = EventsTypes.AppPurchaseEvent;
        PurchaseName = purchaseName;
        PurchasePlace = purchasePlace;
        MoneySpent = moneySpent;
    }

    public string PurchaseName { get; protected set; }

    public string PurchasePlace { get; protected set; }

    public float MoneySpent { get; protected set; }

    protected override void FormJsonParametersList()
    {
        base.FormJsonParametersList();

        jsonParametersList.Add(FormJsonParameter(PURCHASE_NAME_KEY, PurchaseName));
        jsonParametersList.Add(FormJsonParameter(PURCHASE_PLACE_KEY, PurchasePlace));
        jsonParametersList.Add(FormJsonParameter(MONEY_SPENT_KEY, MoneySpent.ToString()));
    }
}
