/*
 * Version bundle provider that returns a fixed string given at construction, so tests can request
 * content as older or newer bundles.
 */
namespace CalveVel.Download.ContentReceiver
{
    public class TestContentVersionBundleProvider : IContentVersionBundleProvider
    {
        // Fields
        private readonly string _versionBundle;

        // Constructors
        public TestContentVersionBundleProvider(string versionBundle)
        {
            _versionBundle = versionBundle;
        }

        // Methods
        public void Init()
        {
        }

        public string GetActualVersionBundle()
        {
            return _versionBundle;
        }
    }
}
