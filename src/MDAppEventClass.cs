/// <summary>
/// Common base for the app events here: stores the identifying fields the derived events share and
/// passes the time to MDBaseEventClass, which stores it multiplied by 1000. Each subclass calls
/// this constructor and then overwrites Type with its own value. Its FormJsonParametersList extends
/// the chain: after the base clears the list and adds event_type, it appends app_id, version,
/// platform, user_id, network, country, gender and age in that fixed order, so derived keys come
/// after these. Numbers and the gender enum name (Male or Female) go through ToString and so appear
/// as quoted strings.
/// </summary>
public class MDAppEventClass : MDBaseEventClass
{

    public const string APP_ID_KEY = "app_id";
    public const string VERSION_KEY = "version";
    public const string PLATFORM_KEY = "platform";
    public const string USER_ID_KEY = "user_id";
    public const string NETWORK_KEY = "network";
    public const string COUNTRY_KEY = "country";
    public const string GENDER_KEY = "gender";
    public const string AGE_KEY = "age";

    public MDAppEventClass(long time, string appID, float version, string platform, string userID, string network, string country, GendersTypes gender, int age)
        : base(time)
    {
        Type = EventsTypes.AppEvent;
        AppID = appID;
        Version = version;
        Platform = platform;
        UserID = userID;
        Network = network;
        Country = country;
        Gender = gender;
        Age = age;
    }

    public string AppID { get; protected set; }

    public float Version { get; protected set; }

    public string Platform { get; protected set; }

    public string UserID { get; protected set; }

    public string Network { get; protected set; }

    public string Country { get; protected set; }

    public GendersTypes Gender { get; protected set; }

    public int Age { get; protected set; }

    protected override void FormJsonParametersList()
    {
        base.FormJsonParametersList();

        jsonParametersList.Add(FormJsonParameter(APP_ID_KEY, AppID));
        jsonParametersList.Add(FormJsonParameter(VERSION_KEY, Version.ToString()));
        jsonParametersList.Add(FormJsonParameter(PLATFORM_KEY, Platform));
        jsonParametersList.Add(FormJsonParameter(USER_ID_KEY, UserID));
        jsonParametersList.Add(FormJsonParameter(NETWORK_KEY, Network));
        jsonParametersList.Add(FormJsonParameter(COUNTRY_KEY, Country));
        jsonParametersList.Add(FormJsonParameter(GENDER_KEY, Gender.ToString()));
        jsonParametersList.Add(FormJsonParameter(AGE_KEY, Age.ToString()));
    }
}
