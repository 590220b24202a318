/*
 * Supplies the content version bundle string configured in the build data settings.
 */
namespace CalveVel.Download.ContentReceiver
{
    public class ContentVersionBundleProvider : IContentVersionBundleProvider
    {
        // Fields
        private string _versionBundle;

        // Methods
        public void Init()
        {
            // The value is read only here, so GetActualVersionBundle returns null until Init has
            // run.
            _versionBundle = BuildDataSettings.Get.ActualVersionBundle;
        }

        public string GetActualVersionBundle()
        {
            return _versionBundle;
        }
    }
}
