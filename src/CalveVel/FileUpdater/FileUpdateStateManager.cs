using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using CalveVel.Helpers.FileSystem.Model;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;

namespace CalveVel.FileUpdater
{
    /// <summary>
    /// Builds the list of local files whose version differs from the server listing.
    /// </summary>
    public sealed class FileUpdateStateManager : IFileUpdateStateManager
    {
        private const string ANDROID_PLATFORM_PREFIX = "Android/";
        private const string IOS_PLATFORM_PREFIX = "Ios/";
        /// <summary>
        /// Only entries prefixed for the running platform are kept; the other platform's entries are skipped.
        /// </summary>
#if UNITY_IOS
        private const string TARGET_PLATFORM_PREFIX = IOS_PLATFORM_PREFIX;
#else
        private const string TARGET_PLATFORM_PREFIX = ANDROID_PLATFORM_PREFIX;
#endif

        private readonly Dictionary<string, FileUpdateRequestItem> _filesDict =
            new Dictionary<string, FileUpdateRequestItem>();

        // ReSharper disable once InconsistentNaming
        private readonly string _version = BuildDataSettings.Get.ActualVersionBundle;
        private Version _currentLevelsVersion;

        private IFileVersionManager _versionManager;
        private Action _initComplete;

        public FileUpdateStateManager()
        {
        }

        public void Init(IFileVersionManager fileVersionManager, Action initComplete)
        {
            _versionManager = fileVersionManager;
            _initComplete = initComplete;
            // The server is asked for a recursive listing of Content/<version>.
            var folderUrl = $"Content/{_version}";

            PermanentSingleton<XSFHttpManager>.Instance.GetDirLinks(folderUrl, true, OnDirRequestComplete);
        }

        public Dictionary<string, FileUpdateRequestItem> GetFilesDict()
        {
            return new Dictionary<string, FileUpdateRequestItem>(_filesDict);
        }

        private void OnDirRequestComplete(HttpResult result)
        {
            Dictionary<string, FileUpdateRequestItem> parsedResult =
                new Dictionary<string, FileUpdateRequestItem>();

            if (result.ResponseState == HttpResult.ResponseStatesEnum.OK)
            {
                try
                {
                    JSONObject json = JSONObject.Parse(result.ResponseString);
                    json = json.GetObject("data");
                    var links = json.GetArray("links");

                    foreach (var value in links)
                    {
                        string link = Uri.UnescapeDataString(value.Str);
                        // The part after "<version>/"; for
                        // ".../Content/1.2/Android/a.bin?version=5" this gives
                        // "Android/a.bin?version=5".
                        string relativePath = link.Substring(link.LastIndexOf(_version,
                            StringComparison.Ordinal) + _version.Length + 1);
                        string bundleName = relativePath;
                        if (bundleName.StartsWith(ANDROID_PLATFORM_PREFIX) ||
                            bundleName.StartsWith(IOS_PLATFORM_PREFIX))
                        {
                            if (bundleName.StartsWith(TARGET_PLATFORM_PREFIX))
                            {
                                bundleName =
                                    bundleName.Substring(bundleName.IndexOf("/", StringComparison.Ordinal) +
                                        1);
                            }
                            else
                            {
                                continue;
                            }
                        }

                        // Gives "a.bin" for the example above; a link without "?version=" throws
                        // and the empty catch ends parsing.
                        bundleName = bundleName.Substring(0, bundleName.IndexOf("?version=",
                            StringComparison.Ordinal));
                        // The text after the last "version=", so "5" in the example.
                        string version = link.Substring(link.LastIndexOf("version=",
                            StringComparison.Ordinal) + 8);
                        // The first link for a name wins; later duplicates are ignored.
                        if (!parsedResult.ContainsKey(bundleName))
                            parsedResult.Add(bundleName, new FileUpdateRequestItem(bundleName, version, relativePath));
                    }
                }
                catch
                {
                }
            }

            // Runs even when the request or parsing failed, so the init callback is always called.
            ProcessParsedResult(parsedResult);
        }

        /// <summary>
        /// Creates a List of files to be updated using:
        /// 1) parsed server response with actual fileVersions
        /// 2) current local files versions
        /// </summary>
        private void ProcessParsedResult(Dictionary<string, FileUpdateRequestItem> receivedVersions)
        {
            if (receivedVersions.Count > 0)
            {
                foreach (var keypair in receivedVersions)
                {
                    string version = _versionManager.GetFileVersion(keypair.Key);

                    // Files with no local version are never queued; only known files with a
                    // different version are.
                    if (!string.IsNullOrEmpty(version) &&
                        version != keypair.Value.FileVersion &&
                        !_filesDict.ContainsKey(keypair.Key))
                    {
                        _filesDict.Add(keypair.Key, keypair.Value);
                    }
                }
            }

            _initComplete?.Invoke();
        }
    }
}
