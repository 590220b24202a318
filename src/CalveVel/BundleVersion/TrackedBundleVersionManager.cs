/*
 * Loads Version.txt from streaming assets once, keeps the parsed BundleVersion in Current and
 * hands it to callers. The download runs as a coroutine on this persistent singleton.
 */
using System.Collections;
using CalveVel.Application;
using CalveVel.Helpers.Singleton;

namespace CalveVel.BundleVersion
{
    public class TrackedBundleVersionManager : PermanentSingleton<TrackedBundleVersionManager>
    {
        public static readonly string VersionFileName = "Version.txt";

        #region Properties

        public BundleVersion Current { get; private set; }

        #endregion
        #region Methods

        public void GetCurrentVersion(System.Action<BundleVersion> callback = null)
        {
            // Current stays null until a load ends, so a call made while a load is still running
            // starts another download; each finished load overwrites Current.
            if (Current == null)
            {
                StartCoroutine(LoadingVersion(ApplicationInfo.GetStreamingAssetsURL(VersionFileName), callback));
            }
            else if (callback != null)
            {
                callback(Current);
            }
        }

        #endregion
        #region Additional Methods

        IEnumerator LoadingVersion(string url, System.Action<BundleVersion> callback = null)
        {
            var www = new UnityEngine.WWW(url);

            yield return www;

            if (www.isDone)
            {
                if (string.IsNullOrEmpty(www.error))
                {
                    Current = BundleVersion.Parse(www.text);

                    if (callback != null)
                    {
                        callback(Current);
                    }
                }
                else
                {
                    UnityEngine.Debug.LogError(www.error);
                    // On a download error, Current becomes the "unknown" version and the callback
                    // still runs, so callers get a value whether or not the file could be read.
                    Current = BundleVersion.Empty;

                    if (callback != null)
                    {
                        callback(Current);
                    }
                }
            }
        }

        #endregion
    }
}
