/// <summary>
/// The build's settings as plain values of a release build (debug switches off, store purchases
/// real).
/// The settings of this build. Get returns the one instance; the log and FPS switches can be
/// changed at run time, the others are fixed.
/// </summary>
public class BuildDataSettings
{
    private static readonly BuildDataSettings _instance = new BuildDataSettings();

    public static BuildDataSettings Get
    {
        get { return _instance; }
    }

    /// <summary>
    /// The version of the game: the newest one the profile migrations (UpdateVersion_1_x_y) know.
    /// </summary>
    public string bundleVersion = "1.8.5";
    public int bundleVersionCode = 1;

    /// <summary>
    /// The content version this build needs; a stored content version that differs makes the
    /// content lists be fetched and the first-run seed be copied.
    /// </summary>
    public string ActualVersionBundle = "1.0.0";

    /// <summary>
    /// The server folder of the content, the same as ContentConsts.MainContentFolder.
    /// </summary>
    public string contentFolderPath = "Content";

    public string versionInfoForTest = string.Empty;
    public string timeBuild = string.Empty;

    public bool useAssetBundle = false;
    public bool useTestServer = false;
    public bool useTestConfig = false;
    public bool openAllLevel = false;
    public bool isActiveConsole = false;
    public bool analyticsTest = false;
    public bool showBtnDebug = false;
    public bool isSandboxAppsFlayer = false;
    public bool IsShowBtnLocalize = false;
    public bool LogNetworkActivity = false;

    public bool showFPS = false;
    public bool defineLogActive = false;
    public bool defineAdLogActive = false;
    public bool defineCPLogActive = false;
    public bool defineSTraceActive = false;

    /// <summary>
    /// Purchases always go through the store.
    /// </summary>
    public bool UseFakePurchase
    {
        get { return false; }
    }

    public bool fakePurchesEnable
    {
        get { return false; }
    }

    /// <summary>
    /// The tutorial is on in this build.
    /// </summary>
    public static bool GetTutorialDisableFlag()
    {
        return false;
    }
}
