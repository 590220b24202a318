/*
 * Builds an HTTP request: headers, post data and file data go in as string arrays, and
 * GetResponseBytes returns raw bytes while reporting float progress.
 */
namespace CalveVel.Helpers.XSF
{
    public interface XSFHttpInterface
    {
        void AddHeaders(string[] requestParameters);
        void AddPostData(string[] dataBytes);
        void AddFileData(string[] fileData, System.Action<float> fileProgressCallback);
        void SetRequestMethod(string method);
        void Create(string requestUriString);
        byte[] GetResponseBytes(System.Action<float> fileProgressCallback);
    }
}
