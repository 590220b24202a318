/*
 * Fetches text files, named by a relative path or an HTTPS URL, and hands their contents to
 * callbacks. It prefers a local copy under the data folder; otherwise it asks the XSF server for a
 * download link, downloads the file to its local path and then reads it. Callbacks for the same
 * key are grouped in one FileRequestObject, answered together when the first outcome arrives, and
 * then removed. The request mode picks the route: Normal reads an existing local file directly,
 * Update compares the link's query text with the stored version before downloading, and any
 * non-Normal mode falls back to a local copy when a fetch fails. Init must run before any other
 * member, since it creates the path converter, version manager and callback table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Calvevel.Xsf.ClientModules.FileData;
using CalveVel.Application;
using CalveVel.Helpers.FileSystem.Model;
using CalveVel.Helpers.Network;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF.ClientModules.FileLink;
using CalveVel.Helpers.XSF.Model;
using Melteria.XsfClient.Models.Response.Error;

namespace CalveVel.Helpers.FileSystem
{
    public class FileManager : IFileManager
    {
        private ICustomXsfServer _xsfServer;
        private IFileVersionManager _versionManager;
        private IPathConverter _pathConverter;
        private bool _enableLog = false;

        public FileManager()
        {
        }

        /// <summary>
        /// Pending callbacks keyed by the relative path, or by the file name taken from a URL; an
        /// entry lives from the first request for a key until its callbacks run, and it keeps the
        /// mode of that first request.
        /// </summary>
        private Dictionary<string, IFileRequestObject> _storedCallbacks;

        public void Init(ICustomXsfServer xsfServer)
        {
            _xsfServer = xsfServer;
            _pathConverter = new PathConverter();
            _pathConverter.Init();

            _versionManager = new FileVersionManager();
            // The version base sits in the documents folder; the two parts are joined with no
            // separator between them.
            string basePath = string.Format("{0}{1}", ApplicationInfo.PathForDocumentsFile(),
                FileSystemConsts.FileVersionBasePath);
            _versionManager.Init(basePath);

            _storedCallbacks = new Dictionary<string, IFileRequestObject>();
        }

        public IFileVersionManager GetFileVersionManager()
        {
            return _versionManager;
        }

        /// <summary>
        /// Maps the path into the local data folder and checks the disk only; no network is
        /// involved.
        /// </summary>
        public bool FileExists(string relativeRemoteFilePath)
        {
            string absolutePath = _pathConverter.RelativeToAbsolute(relativeRemoteFilePath);
            bool exists = File.Exists(absolutePath);

            if (_enableLog)
            {
                Debug.LogFormat("file {0} exists - {1}", absolutePath, exists);
            }

            return exists;
        }

        public void GetFileAsString(string relativeRemoteFilePath, Action<FileResponseState, string> callback, FileRequestMode mode = FileRequestMode.Normal)
        {
            // Only a lowercase https scheme prefix selects the URL route; any other string, an
            // http URL included, is treated as a relative path.
            if (relativeRemoteFilePath.StartsWith("https://"))
            {
                ProcessAbsoluteUrl(relativeRemoteFilePath, callback);
            }
            else
            {
                ProcessRelativePath(relativeRemoteFilePath, callback, mode);
            }
        }

        private void ProcessAbsoluteUrl(string absolutePath, Action<FileResponseState, string> callback)
        {
            if (_enableLog)
            {
                Debug.LogFormat("Get file as string {0} in {1} mode", absolutePath, FileRequestMode.Remote);
            }

            // The key is the last path segment with any query removed: a URL ending in
            // /levels/map.json?v=7 is stored and downloaded as map.json. The prefix itself
            // contains slashes, so a slash is always found.
            var startIndex = absolutePath.LastIndexOf("/", StringComparison.Ordinal);

            string relativePath = absolutePath.Substring(startIndex + 1);

            if (relativePath.IndexOf("?", StringComparison.Ordinal) != -1)
            {
                relativePath = relativePath.Substring(0, relativePath.IndexOf("?", StringComparison.Ordinal));
            }

            if (callback != null)
            {
                if (!_storedCallbacks.ContainsKey(relativePath))
                {
                    _storedCallbacks.Add(relativePath, new FileRequestObject(FileRequestMode.Remote));
                }

                _storedCallbacks[relativePath].StoreCallback(callback);
            }

            // URLs skip the link request and go straight to download, always in Remote mode, so a
            // local copy is used only through the error fallback.
            DownloadFile(relativePath, absolutePath);
        }

        private void ProcessRelativePath(string relativeRemoteFilePath, Action<FileResponseState, string> callback, FileRequestMode mode)
        {
            if (_enableLog)
            {
                Debug.LogFormat("Get file as string {0} in {1} mode", relativeRemoteFilePath, mode);
            }

            // A null callback stores nothing, yet the file is still fetched; with no entry, later
            // mode checks find no Update request and no error fallback.
            if (callback != null)
            {
                if (!_storedCallbacks.ContainsKey(relativeRemoteFilePath))
                {
                    _storedCallbacks.Add(relativeRemoteFilePath, new FileRequestObject(mode));
                }

                _storedCallbacks[relativeRemoteFilePath].StoreCallback(callback);
            }

            // Normal mode with the file on disk is answered synchronously, before GetFileAsString
            // returns; every other case goes through the server.
            if (mode == FileRequestMode.Normal && FileExists(relativeRemoteFilePath))
            {
                OpenLocalFile(relativeRemoteFilePath);
            }
            else
            {
                GetXsfFileLink(relativeRemoteFilePath);
            }
        }
        private void GetXsfFileLink(string relativeRemoteFilePath)
        {
            if (_enableLog)
            {
                Debug.LogFormat("Download {0}", relativeRemoteFilePath);
            }
            // Without network the request ends at once with NoInternet, which non-Normal modes may
            // still answer from a local copy.
            if (PermanentSingleton<XSFNetworkManager>.Instance.IsNetworkAvailable)
            {
                var fileLinkRequest = new FileLinkRequestModel(relativeRemoteFilePath);

                _xsfServer.RunLinkRequest(fileLinkRequest,
                (success) =>
                {
                    if (_storedCallbacks.ContainsKey(relativeRemoteFilePath)
                        && _storedCallbacks[relativeRemoteFilePath].RequestMode == FileRequestMode.Update)
                    {
                        // Compare version
                        string fileVersion = success.Link.Substring(success.Link.IndexOf("?", StringComparison.Ordinal) + 1);
                        if (_versionManager.GetFileVersion(relativeRemoteFilePath) == fileVersion && FileExists(relativeRemoteFilePath))
                        {
                            OpenLocalFile(relativeRemoteFilePath);
                            return;
                        }
                    }

                    // Normal and Remote requests, mismatched versions and files that are gone all
                    // reach the download here.
                    DownloadFile(relativeRemoteFilePath, success.Link);

                }, (error) =>
                {
                    ProcessDownloadError(FileResponseState.Error, relativeRemoteFilePath);
                });
            }
            else
            {
                ProcessDownloadError(FileResponseState.NoInternet, relativeRemoteFilePath);
            }
        }

        private void DownloadFile(string relativeRemoteFilePath, string fileLink)
        {
            if (_enableLog)
            {
                Debug.LogFormat("Download {0}", relativeRemoteFilePath);
            }
            if (PermanentSingleton<XSFNetworkManager>.Instance.IsNetworkAvailable)
            {
                var fileDataRequest =
                    new FileDataRequestModel(fileLink, _pathConverter.RelativeToAbsolute(relativeRemoteFilePath));
                _xsfServer.RunFileDataRequest(fileDataRequest, (success) =>
                {
                    if (success.Result)
                    {
                        // The version key is rebuilt from the written path rather than taken from
                        // the request; the file is then read back and delivered as Ok.
                        _versionManager.SetFileVersion(_pathConverter.AbsoluteToRelative(success.Path), success.Path);
                        OpenLocalFile(relativeRemoteFilePath);
                    }
                    else
                    {
                        ProcessDownloadError(FileResponseState.Error, relativeRemoteFilePath);
                    }
                }, (error) =>
                {
                    ProcessDownloadError(FileResponseState.Error, relativeRemoteFilePath);
                });
            }
            else
            {
                ProcessDownloadError(FileResponseState.NoInternet, relativeRemoteFilePath);
            }
        }

        /// <summary>
        /// Non-Normal requests that have a local copy get that copy as Ok instead of the error;
        /// Normal requests, or ones with no local file, receive the state with an 'Unable to find'
        /// message as content.
        /// </summary>
        private void ProcessDownloadError(FileResponseState error, string relativeRemoteFilePath)
        {
            if (_storedCallbacks.ContainsKey(relativeRemoteFilePath)
                && _storedCallbacks[relativeRemoteFilePath].RequestMode != FileRequestMode.Normal
                && FileExists(relativeRemoteFilePath))
            {
                OpenLocalFile(relativeRemoteFilePath);
                return;
            }

            InvokeCallbacks(error, relativeRemoteFilePath, string.Format("Unable to find {0}", relativeRemoteFilePath));
        }

        private void OpenLocalFile(string relativeRemoteFilePath)
        {
            if (_enableLog)
            {
                Debug.LogFormat("Open local {0}", relativeRemoteFilePath);
            }

            // Reads the whole file into one string; the file must exist at the converted path,
            // because this method does no check of its own.
            using (StreamReader sr = new StreamReader(_pathConverter.RelativeToAbsolute(relativeRemoteFilePath)))
            {
                string fileContents = sr.ReadToEnd();
                InvokeCallbacks(FileResponseState.Ok, relativeRemoteFilePath, fileContents);
                sr.Close();
            }
        }

        private void InvokeCallbacks(FileResponseState state, string relativeRemoteFilePath, string fileContent)
        {
            // Every stored callback for the key gets the same state and content, in the order they
            // were added. The entry is removed afterwards, so a later request starts a new group;
            // a key with no entry does nothing.
            if (_storedCallbacks.ContainsKey(relativeRemoteFilePath))
            {
                foreach (Action<FileResponseState, string> action in _storedCallbacks[relativeRemoteFilePath].StoredCallbacks)
                {
                    if (action != null)
                    {
                        action.Invoke(state, fileContent);
                    }
                }

                _storedCallbacks.Remove(relativeRemoteFilePath);
            }
        }
    }

    /// <summary>
    /// Collects the callbacks for one key, together with the mode of the request that created the
    /// group.
    /// </summary>
    public class FileRequestObject : IFileRequestObject
    {
        public FileRequestObject(FileRequestMode mode)
        {
            RequestMode = mode;
            StoredCallbacks = new List<Action<FileResponseState, string>>();
        }

        public FileRequestMode RequestMode { get; private set; }
        public List<Action<FileResponseState, string>> StoredCallbacks { get; private set; }

        /// <summary>
        /// Replaces the mode, which changes how link results and errors are handled for callbacks
        /// still pending.
        /// </summary>
        public void UpdateRequestmode(FileRequestMode mode)
        {
            RequestMode = mode;
        }


        public void StoreCallback(Action<FileResponseState, string> callback)
        {
            StoredCallbacks.Add(callback);
        }
    }
}
