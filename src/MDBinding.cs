/// <summary>
/// Offers one static entry point per analytics event kind. Each method packs its arguments into the
/// matching event object and passes it to LogEvent, which queues it on the shared MDController.
/// Nothing is sent during the call: the controller's Update later posts queued events one at a time
/// as JSON. Every typed method starts with the same nine shared fields (time, app ID, version,
/// platform, user ID, network, country, gender, age), and several add level, currency, energy or
/// purchase fields after them.
/// </summary>
public static class MDBinding
{
    public static void LogCustomEvent(System.Collections.Generic.Dictionary<string, string> parameters)
    {
        // Only the dictionary is passed on, with none of the shared fields the typed methods take,
        // so the caller must supply every key that should reach the server.
        MDCustomEventClass mdEvent = new MDCustomEventClass(parameters);
        LogEvent(mdEvent);
    }

    public static void LogAppLaunchedEvent(long time, string appID, float version, string platform, string userID, string network, string country, 
        MDEventClass.GendersTypes gender, int age) 
    {
        // The four app lifecycle methods (launched, installed, closed, uninstalled) and
        // LogInviteSentEvent take exactly the nine shared fields. They differ only in the event
        // class they build.
        MDAppLaunchedEventClass mdEvent = new MDAppLaunchedEventClass(time, appID, version, platform, userID, network, country, gender, age);
        LogEvent(mdEvent);
    }

    public static void LogAppInstalledEvent(long time, string appID, float version, string platform, string userID, string network, string country, 
        MDEventClass.GendersTypes gender, int age)
    {
        MDAppInstalledEventClass mdEvent = new MDAppInstalledEventClass(time, appID, version, platform, userID, network, country, gender, age);
        LogEvent(mdEvent);
    }

    public static void LogAppClosedEvent(long time, string appID, float version, string platform, string userID, string network, string country, 
        MDEventClass.GendersTypes gender, int age)
    {
        MDAppClosedEventClass mdEvent = new MDAppClosedEventClass(time, appID, version, platform, userID, network, country, gender, age);
        LogEvent(mdEvent);
    }

    public static void LogAppUninstalledEvent(long time, string appID, float version, string platform, string userID, string network, string country, 
        MDEventClass.GendersTypes gender, int age)
    {
        MDAppUninstalledEventClass mdEvent = new MDAppUninstalledEventClass(time, appID, version, platform, userID, network, country, gender, age);
        LogEvent(mdEvent);
    }

    public static void LogAppPurchaseEvent(long time, string appID, float version, string platform, string userID, string network, string country, 
        MDEventClass.GendersTypes gender, int age, string purchaseName, string purchasePlace, float moneySpent) 
    {
        // The money amount is a float here, while LogAppCurrencySpentEvent takes an int. Argument
        // order must follow the constructor, because neighbouring parameters often share a type
        // and a swapped pair would still compile.
        MDAppPurchaseEventClass mdEvent = new MDAppPurchaseEventClass(time, appID, version, platform, userID, network, country, gender, age, purchaseName,
            purchasePlace, moneySpent);
        LogEvent(mdEvent);
    }

    public static void LogAppCurrencySpentEvent(long time, string appID, float version, string platform, string userID, string network, string country, 
        MDEventClass.GendersTypes gender, int age, string purchaseName, string purchasePlace, int currencySpent)
    {
        MDAppCurrencySpentEventClass mdEvent = new MDAppCurrencySpentEventClass(time, appID, version, platform, userID, network, country, gender, age, 
            purchaseName, purchasePlace, currencySpent);
        LogEvent(mdEvent);
    }

    public static void LogInviteSentEvent(long time, string appID, float version, string platform, string userID, string network, string country,
        MDEventClass.GendersTypes gender, int age)
    {
        MDInviteSentEventClass mdEvent = new MDInviteSentEventClass(time, appID, version, platform, userID, network, country, gender, age);
        LogEvent(mdEvent);
    }

    public static void LogLevelAttemptedEvent(long time, string appID, float version, string platform, string userID, string network, string country,
        MDEventClass.GendersTypes gender, int age, int levelNumber, int currencyNumber, int energyNumber, int results, int boostsUsed, int movesLeft,
        int[] objectivesLeft, int starsNumber, int movesBought)
    {
        // Most trailing parameters are ints, so the order here must match the constructor exactly
        // or values land in the wrong fields without any error. objectivesLeft is an array here
        // but a single int in LogBoostUsedEvent.
        MDLevelAttemptedEventClass mdEvent = new MDLevelAttemptedEventClass(time, appID, version, platform, userID, network, country, gender, age,
            levelNumber, currencyNumber, energyNumber, results, boostsUsed, movesLeft, objectivesLeft, starsNumber, movesBought);
        LogEvent(mdEvent);
    }

    public static void LogAppProgressClosedEvent(long time, string appID, float version, string platform, string userID, string network, string country,
        MDEventClass.GendersTypes gender, int age, int levelNumber, int currencyNumber, int energyNumber, int progress)
    {
        // progress is an int that is passed on unchanged. No range is checked in this class, here
        // or in the two purchase methods below.
        MDAppProgressClosedEventClass mdEvent = new MDAppProgressClosedEventClass(time, appID, version, platform, userID, network, country, gender, age,
            levelNumber, currencyNumber, energyNumber, progress);
        LogEvent(mdEvent);
    }

    public static void LogBoostUsedEvent(long time, string appID, float version, string platform, string userID, string network, string country,
        MDEventClass.GendersTypes gender, int age, int levelNumber, int currencyNumber, int energyNumber, string boostType, int movesLeft, int objectivesLeft)
    {
        // boostType is a free string rather than an enum, so any value reaches the event class
        // unchecked.
        MDBoostUsedEventClass mdEvent = new MDBoostUsedEventClass(time, appID, version, platform, userID, network, country, gender, age,
            levelNumber, currencyNumber, energyNumber, boostType, movesLeft, objectivesLeft);
        LogEvent(mdEvent);
    }

    public static void LogCurrencyPurchaseEvent(long time, string appID, float version, string platform, string userID, string network, string country,
        MDEventClass.GendersTypes gender, int age, int levelNumber, int currencyNumber, int energyNumber, string purchaseType, int progress)
    {
        // Currency and energy purchases take identical parameter lists and differ only in the
        // event class they construct.
        MDCurrencyPurchaseEventClass mdEvent = new MDCurrencyPurchaseEventClass(time, appID, version, platform, userID, network, country, gender, age,
            levelNumber, currencyNumber, energyNumber, purchaseType, progress);
        LogEvent(mdEvent);
    }

    public static void LogEnergyPurchaseEvent(long time, string appID, float version, string platform, string userID, string network, string country,
        MDEventClass.GendersTypes gender, int age, int levelNumber, int currencyNumber, int energyNumber, string purchaseType, int progress)
    {
        MDEnergyPurchaseEventClass mdEvent = new MDEnergyPurchaseEventClass(time, appID, version, platform, userID, network, country, gender, age,
            levelNumber, currencyNumber, energyNumber, purchaseType, progress);
        LogEvent(mdEvent);
    }

    public static void LogEvent(MDEventClass mdEvent)
    {
        // Goes through Instance, so the first call creates a controller GameObject if none exists.
        // A controller created that way gets its server URL only through EventsServerURL.
        MDController.Instance.LogEvent(mdEvent);
    }
}
