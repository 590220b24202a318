/*
 * Downloads a queue of files into a local Data folder, keeping at most
 * FileUpdateConsts.MAX_NUMBER_OF_REQS requests in flight. Init must run first to set the version,
 * the request table, the folder and the MonoBehaviour that hosts the coroutine. GetFiles then
 * hands over the pending dictionary and a callback. Items are taken one at a time into
 * _currentItem and turned into UnityWebRequests that write to a ".download" side file, while a
 * coroutine polls each frame for finished requests. When one finishes, its side file replaces the
 * target, the callback gets the key and version (or empty on failure), free slots are refilled,
 * and the coroutine stops once nothing is pending or in flight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace CalveVel.FileUpdater
{
    public sealed class FileUpdateDownloader : IFileUpdateDownloader
    {
        /// <summary>
        /// Every item taken from the pending dictionary, kept so a finished download can report
        /// that item's FileVersion; entries are never removed.
        /// </summary>
        private readonly Dictionary<string, FileUpdateRequestItem> _processedFilesDict =
            new Dictionary<string, FileUpdateRequestItem>();

        private Action<string, string> _fileLoadedCallback;
        private MonoBehaviour _parentObject;
        /// <summary>
        /// The item being turned into a request; a default value with a null FileVersionBaseKey
        /// means none is held.
        /// </summary>
        private FileUpdateRequestItem _currentItem;
        private Coroutine _downloadCoroutine;
        /// <summary>
        /// Set when nothing is pending or in flight; the coroutine's loop ends on its next check,
        /// and ProcessfileList starts a new coroutine if more work arrives.
        /// </summary>
        private bool _coroutineStopFlag;

        /// <summary>
        /// The caller's own dictionary, since only the reference is stored, so items are removed
        /// from it as they are taken.
        /// </summary>
        private Dictionary<string, FileUpdateRequestItem> _filesDict;
        /// <summary>
        /// In-flight requests keyed by FileVersionBaseKey; the request limit is checked against its
        /// count.
        /// </summary>
        private Dictionary<string, UnityWebRequest> _requestsCollection;

        private string _dataFolderPath;
        private string _version;

        private bool _enableLog;

        public FileUpdateDownloader()
        {
        }

        /// <summary>
        /// Must be called before GetFiles, because ProcessfileList reads _requestsCollection and
        /// starts the coroutine on parentObject.
        /// </summary>
        public void Init(MonoBehaviour parentObject)
        {
            _version = BuildDataSettings.Get.ActualVersionBundle;
            _requestsCollection = new Dictionary<string, UnityWebRequest>();
            BuildDataFolderPath();

            _parentObject = parentObject;
        }

        public void GetFiles(Dictionary<string, FileUpdateRequestItem> filesDict, Action<string, string> fileLoadedCallback)
        {
            Debug.LogFormat("FileUpdate. GetFiles({0} file)", filesDict.Count);

            _fileLoadedCallback = fileLoadedCallback;
            _filesDict = filesDict;

            // Either starts taking items or, when there is nothing to do, raises the stop flag.
            CheckfileList();
        }

        private void ProcessfileList()
        {
            Debug.LogFormat("FileUpdate.  ProcessfileList (_requestsCollection.Count = {0})",
                _requestsCollection.Count);
            // At the limit nothing is taken; the next completed request calls CheckfileList again
            // and retries.
            if (_requestsCollection.Count < FileUpdateConsts.MAX_NUMBER_OF_REQS)
            {
                // A new item is taken only when none is held, so an item left over because the
                // limit was hit is sent first.
                if (string.IsNullOrEmpty(_currentItem.FileVersionBaseKey) && _filesDict.Count > 0)
                {
                    KeyValuePair<string, FileUpdateRequestItem> pair = _filesDict.FirstOrDefault();
                    _currentItem = pair.Value;
                    _processedFilesDict[pair.Key] = pair.Value;
                    _filesDict.Remove(pair.Key);

                    // A coroutine is started for the first item and again after the stop flag was
                    // set; any old one is stopped first so only one poller runs.
                    if (_downloadCoroutine == null || _coroutineStopFlag)
                    {
                        if (_downloadCoroutine != null)
                            _parentObject.StopCoroutine(_downloadCoroutine);
                        _coroutineStopFlag = false;
                        _downloadCoroutine = _parentObject.StartCoroutine(DownloadFileCoroutine());
                    }
                }

                // CreateWwwRequest calls back into ProcessfileList, so this keeps taking items
                // until the limit is reached or the queue is empty.
                if (!string.IsNullOrEmpty(_currentItem.FileVersionBaseKey))
                    CreateWwwRequest();
            }
        }

        private void CheckfileList()
        {
            Debug.LogFormat("FileUpdateDownloader.CheckfileList, list.Count = {0}, file = {1}",
                _filesDict.Count, _currentItem.FileVersionBaseKey);
            // A held item counts as work even when the dictionary is empty; the stop flag is
            // raised only when both are empty and no request is still running.
            if (_filesDict.Count > 0 || !string.IsNullOrEmpty(_currentItem.FileVersionBaseKey))
            {
                ProcessfileList();
            }
            else if (_requestsCollection.Count == 0)
            {
                _coroutineStopFlag = true;
            }
        }

        private void CreateWwwRequest()
        {
            // An item with an empty RelativePath gets no request and stays in _currentItem.
            if (!string.IsNullOrEmpty(_currentItem.RelativePath))
            {
                // The local target is the data folder plus the key, e.g. "C:/Game/Data/" and
                // "a.bin" give "C:/Game/Data/a.bin".
                string outFilePath = string.Format("{0}{1}", _dataFolderPath, _currentItem.FileVersionBaseKey);

                FileInfo fInfo = new FileInfo(outFilePath);
                // Only files already present locally are downloaded; a missing file is reported at
                // once with an empty version.
                if (fInfo.Exists)
                {
                    //limit 5 threads
                    if (_requestsCollection.Count < FileUpdateConsts.MAX_NUMBER_OF_REQS)
                    {
                        // Attributes are reset so the finished download can replace a read-only
                        // file.
                        if (fInfo.Attributes != FileAttributes.Normal)
                        {
                            File.SetAttributes(outFilePath, FileAttributes.Normal);
                        }

                        // For version "1.2" and RelativePath "Android/a.bin", the URL ends in
                        // "uploads/bbirdsv/Content/1.2/Android/a.bin".
                        string url = string.Format("{0}uploads/bbirdsv/Content/{1}/{2}",
                            CalveVel.Helpers.XSF.XSFHttpConsts.XSF_URL + "/", _version, _currentItem.RelativePath);

                        // The body goes to a side file rather than the target, so the existing
                        // file stays intact until ProcessCompleteRequest copies it over;
                        // removeFileOnAbort deletes the side file on abort.
                        var req = new UnityWebRequest(url)
                        {
                            method = UnityWebRequest.kHttpVerbGET,
                            downloadHandler = new DownloadHandlerFile(outFilePath + ".download") {removeFileOnAbort = true}
                        };
                        _requestsCollection.Add(_currentItem.FileVersionBaseKey, req);
                        req.SendWebRequest();

                        // Cleared only after a request is sent; if the limit blocked it, the item
                        // stays held and is retried after the next completion.
                        _currentItem = new FileUpdateRequestItem();
                    }
                }
                else
                {
                    if (_fileLoadedCallback != null)
                        _fileLoadedCallback(_currentItem.FileVersionBaseKey, string.Empty);

                    _currentItem = new FileUpdateRequestItem();
                }

                ProcessfileList();
            }
        }

        private Dictionary<string, string> GetCompleteRequests()
        {
            // Returns null rather than an empty dictionary when no request is done. Keys are
            // copied out first because ProcessCompleteRequest removes entries from
            // _requestsCollection, which would break a foreach over it.
            Dictionary<string, string> completeRequests = null;
            foreach (var keyValue in _requestsCollection)
            {
                if (keyValue.Value == null || !keyValue.Value.isDone)
                    continue;

                if (completeRequests == null)
                    completeRequests = new Dictionary<string, string>();

                completeRequests.Add(keyValue.Key, keyValue.Value.url);
            }

            return completeRequests;
        }

        /// <summary>
        /// Polls once per frame, since yield return null resumes on the next frame, until the stop
        /// flag is seen.
        /// </summary>
        private IEnumerator DownloadFileCoroutine()
        {
            while (!_coroutineStopFlag)
            {
                Dictionary<string, string> completeReqs = GetCompleteRequests();

                if (completeReqs != null && completeReqs.Count > 0)
                {
                    foreach (var keyValue in completeReqs)
                    {
                        ProcessCompleteRequest(keyValue.Key);
                    }
                }

                yield return null;
            }
        }

        private void ProcessCompleteRequest(string fileName)
        {
            Debug.LogFormat(
                "FileUpdate. process downloaded {0}: {1}</color>", fileName,
                _processedFilesDict[fileName]);
            UnityWebRequest req = _requestsCollection[fileName];
            // Success needs no transport error and an HTTP status below 400, so a 404 counts as a
            // failure.
            bool succeeded = string.IsNullOrEmpty(req.error) && req.responseCode < 400;
            string outFilePath = string.Format("{0}{1}", _dataFolderPath, fileName);
            string tempFilePath = outFilePath + ".download";

            // The request is disposed and removed before the file work, freeing its slot before
            // CheckfileList refills the slots.
            req.Dispose();
            _requestsCollection.Remove(fileName);

            try
            {
                // The side file overwrites the target only on success and is deleted either way;
                // any exception here turns the result into a failure.
                if (succeeded)
                    File.Copy(tempFilePath, outFilePath, true);
                if (File.Exists(tempFilePath))
                    File.Delete(tempFilePath);
            }
            catch (Exception e)
            {
                Debug.LogWarningFormat("FileUpdate. could not replace {0}: {1}", fileName, e.Message);
                succeeded = false;
            }

            if (_fileLoadedCallback != null)
            {
                if (succeeded)
                    _fileLoadedCallback(fileName, _processedFilesDict[fileName].FileVersion);
                else
                    _fileLoadedCallback(fileName, string.Empty);
            }

            // Refills free slots or, with nothing left, stops the coroutine.
            CheckfileList();
        }

        /// <summary>
        /// On iOS and Android files live under persistentDataPath + "/Data/". Elsewhere they live
        /// beside the player's data folder, e.g. dataPath "C:/Game/Game_Data" gives
        /// "C:/Game/Data/".
        /// </summary>
        private void BuildDataFolderPath()
        {
            if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer || UnityEngine.Application.platform == RuntimePlatform.Android)
                _dataFolderPath = string.Format("{0}{1}", UnityEngine.Application.persistentDataPath, "/Data/");
            else
            {
                string newPath = UnityEngine.Application.dataPath;
                newPath = newPath.Substring(0, newPath.LastIndexOf('/'));
                _dataFolderPath = string.Format("{0}{1}", newPath, "/Data/");
            }
        }
    }
}
