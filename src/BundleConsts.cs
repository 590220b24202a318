/// <summary>
/// Read-only access to the bundle version name and code held in the build data settings.
/// </summary>
public static class BundleConsts
{
    public static string BUNDLE_VERSION
    {
        get { return BuildDataSettings.Get.bundleVersion; }
    }

    public static int BUNDLE_VERSION_CODE
    {
        get { return BuildDataSettings.Get.bundleVersionCode; }
    }
}
