/*
 * Declares an Init step and a getter that returns a version bundle string.
 */
namespace CalveVel.Download.ContentReceiver
{
    public interface IContentVersionBundleProvider
    {
        void Init();
        string GetActualVersionBundle();
    }
}
