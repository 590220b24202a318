using System;
using System.Collections;
using UnityEngine;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;
using Debug = UnityEngine.Debug;

namespace BubbleBirds5.Model
{
    /// <summary>
    /// Loader performs downloading prefab from assetbundle with specified version and name.
    /// 
    ///  Use improchanges for correct using (example code look below):
    /// \code{.cs} ///
    /// using (WWW www = WWW.LoadFromCacheOrDownload(ABPath(_bundleName), version))
    /// {
    ///             yield return www;
    ///             if (www.error != null)
    ///             {
    ///                             Debug.LogError("AssetBundle (" + ABPath(_bundleName) + ") download error:" + www.error);
    ///             }
    ///             else
    ///             {
    ///                             _bundle = www.assetBundle;
    ///                             ...//Bundle manipulation code
    ///             }
    /// }
    /// \endcode
    /// </summary>
    public class PrefabLoader : MonoBehaviour
    {

        /// <summary>
        /// Asset bundle file name; it is lower-cased before building the path, so casing set in the
        /// inspector does not matter.
        /// </summary>
        [SerializeField] private string _bundleName;
        [SerializeField] private string[] _prefabNames;

        /// <summary>
        /// Passed to LoadFromCacheOrDownload; raising it makes the cache treat the stored copy as
        /// stale and fetch the bundle again.
        /// </summary>
        [SerializeField] private int _bundleVersion = 1;
        [SerializeField] private bool _autoLoad = true;

        [SerializeField] private bool _clearRequestsOnDispose = false;

        private AssetBundle _bundle;
        private string _bundlePath;

        private Action _loadFinishCallback;

        private void Start()
        {
            // Shown here and hidden only in DownloadCallback, which runs once after each download
            // attempt, so a loader with _autoLoad off keeps this shown until StartDownload is
            // called.
            LoadingController.Instance.Show("PrefabLoader", "Start", true);

            // The bundle is read from the local persistent data folder through a file URL, not
            // from a remote server.
            _bundlePath = "file:///" + Application.persistentDataPath + "/Data/" + _bundleName.ToLower();
            if (_autoLoad)
            {
                StartDownload();
            }
        }

        /// <summary>
        /// Replaces any earlier callback, so if two downloads overlap only the last caller is
        /// notified, though both finish and both call DownloadCallback.
        /// </summary>
        public void StartDownload(Action finishCallback = null)
        {
            _loadFinishCallback = finishCallback;
            StartCoroutine(DownloadAndCache(_bundlePath, _bundleVersion, DownloadCallback));
        }

        private void DownloadCallback()
        {
            LoadingController.Instance.Hide("PrefabLoader", "DownloadCallback");

            if (_loadFinishCallback != null)
            {
                _loadFinishCallback();
            }
        }
        // Use LoadFromCacheOrDownload instead of WWW on iOS to correctly support offline mode
        IEnumerator DownloadAndCache(string bundlePath, int version, Action ABDownloadCallback)
        {
            // Wait for the Caching system to be ready
            yield return null;

            // LoadFromCacheOrDownload must not be called before the caching system is ready.
            while (!Caching.ready)
            {
                yield return null;
            }

            // Load the AssetBundle file from Cache if it exists with the same version or download and store it in the cache
            using (WWW www = WWW.LoadFromCacheOrDownload(bundlePath, version))
            {
                yield return www;

                // Handle errors
                if (www.error != null)
                {
                    Debug.LogError("AssetBundle (" + bundlePath + ", " + version + ") download error:" + www.error);
                }
                else
                {

                    // Each named prefab is loaded one at a time and instantiated; a name that is
                    // not in the bundle gives a null asset, which is logged and skipped.
                    _bundle = www.assetBundle;
                    
                    foreach (string prefabName in _prefabNames)
                    {
                        AssetBundleRequest request = _bundle.LoadAssetAsync(prefabName, typeof(GameObject));
                        yield return request;

                        GameObject prefab = request.asset as GameObject;
                        if (prefab != null)
                        {
                            Instantiate(prefab);
                        }
                        else
                        {
                            Debug.LogError("Prefab (" + prefabName + ") not found in AssetBundle (" + bundlePath + ")");
                        }
                    }

                    // Unload(false) frees the bundle but keeps the instantiated objects and the
                    // assets they use.
                    _bundle.Unload(false);                    
                }

                // Unload the AssetBundles compressed contents to conserve memory
                www.Dispose();
                // Called on success and on error alike, so the loading screen is hidden even if
                // the download fails.
                if (ABDownloadCallback != null)
                {
                    ABDownloadCallback();
                }
            }
        }


        private void OnDisable()
        {
            // Optional clean-up of pending HTTP requests when this object is disabled; the
            // Instance check avoids reaching a singleton that may already be gone.
            if (_clearRequestsOnDispose && XSFHttpManager.Instance != null)
            {
                XSFHttpManager.Instance.ClearAll();
            }
        }
    }
}
