/*
 * Drives the download of one change list's add content as a Unity component. ProcessList resets
 * state and, if the list has no archive link, asks the XSF HTTP manager for one. It then runs the
 * LoadFile coroutine, which starts the download through the ContentHttpDownloader added in Init
 * and waits until FileLoaded ends the Run state. The result goes to the callback given to Init,
 * unless the run was aborted or replaced by a newer ProcessList call, which a generation counter
 * detects. For mandatory lists, progress goes to a progress bar item and, through Update, to the
 * loading screen percentage. Init must be called before ProcessList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.CalveVel.Download;
using BubbleBirds5.ProgressBar.Logic;
using Boomlagoon.JSON;
using CalveVel.Application;
using CalveVel.Controller;
using CalveVel.Download.Model;
using CalveVel.Download.Model.Components;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;
using UnityEngine;
using System.IO;

namespace CalveVel.Download.Components
{
	sealed class ContentDownloadComponent : MonoBehaviour, IContentDownloadComponent
	{
		private const string LogColor = "green";
		private const string ArchivePrefix = "htdocs/archives/bbirdsv";
		/// <summary>
		/// Id of the list in progress, or -1 when idle. LoadFile resets it just before invoking the
		/// callback.
		/// </summary>
		private int _listId = -1;

		private Action<IContentChangeList, IContentProcessResult> _processListCallback;

		private IContentHttpDownloader _downloader;

		private DownloadStatusEnum _currentState;

		private IContentChangeList _currentList;
		private string _currentFile;
		private string _currentLocalFile;
		private string _progressString;
		private bool _needUpdateProgress;
		/// <summary>
		/// Id of the last list processed. The progress text is cleared only when a different list
		/// starts.
		/// </summary>
		private int _packId;
		/// <summary>
		/// Error result set by a failed link request or a failed download. Null means the run
		/// counts as a success.
		/// </summary>
		private IContentProcessResult _addResult;
		/// <summary>
		/// Incremented by each ProcessList call. LoadFile captures it at start and calls back only
		/// if it is still the same.
		/// </summary>
		private int _loadGeneration;

		private IProgressItem _curProgress;
		private readonly bool _enableLog = false;

		public ContentDownloadComponent ()
		{
		}

		public void Init(Action<IContentChangeList, IContentProcessResult> processListCallback)
		{
			_processListCallback = processListCallback;
			_downloader = gameObject.AddComponent<ContentHttpDownloader>();
		}

		public void ProcessList(IContentChangeList changeList)
		{
			if (_enableLog)
				Debug.Log(string.Format("<color={0}>ContentDownloadComponent ProcessDownload({1})</color>", LogColor, changeList.ListId)); 
			_currentList = changeList;
			_needUpdateProgress = false;

			if (_packId != _currentList.ListId)
			{
				_packId = _currentList.ListId;
				_progressString = string.Empty;
			}

			_listId = changeList.ListId;
			_loadGeneration++;
			_addResult = null;
            _currentFile = string.Empty;
            _currentLocalFile = string.Empty;
            _currentState = DownloadStatusEnum.Init;
            // Shows the percent display and sets it to 0% before the new download reports any
            // progress.
            if(_currentList.IsMandatory && PermanentSingleton<LoadingController>.Instance.Showed)
            {
                PermanentSingleton<LoadingController>.Instance.View.ShowPercentRoot(true);
                ProgressCallback(0);
            }
            _curProgress = GetCurrentProgress();
			CheckZipLink();
        }


		public void ForseProcessList (IContentChangeList changeList)
		{
			// Abort makes a waiting LoadFile leave its loop without calling back. The restart
			// happens after the end of the frame, and a LoadFile still running from before also
			// sees a changed generation and skips its callback.
			_currentState = DownloadStatusEnum.Abort;
			_downloader.Abort();

			_progressString = string.Empty;
			StartCoroutine(WaitAndDownload(changeList));
		}

		public int GetCurrentListId ()
		{
			return _listId;
		}

		private IEnumerator WaitAndDownload(IContentChangeList changeList)
		{
			yield return new WaitForEndOfFrame();
			ProcessList(changeList);
		}

		private void CheckZipLink()
		{
			// A link is requested only when add work is pending and none is stored. The list id is
			// passed as the request object so that the reply can be matched.
			if (_currentList.IsProcessingRequired(ListType.Add) && string.IsNullOrEmpty(_currentList.GetZipLink()))
			{
				PermanentSingleton<XSFHttpManager>.Instance.GetZipLink(BuildZipRequestString(_currentList.GetList(ListType.Add)), ConvertListToZipCallback, _currentList.ListId);
			}
			else
			{
				StartCoroutine(LoadFile());
			}
		}

		private void ConvertListToZipCallback (HttpResult httpResult)
		{
			// Replies for a list that is no longer current are ignored.
			if (_currentList.ListId == (int) httpResult.ClientRequestObject)
			{
				if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK)
				{
					string archiveLink = httpResult.ResponseString;
					if (!string.IsNullOrEmpty(archiveLink))
					{
						_currentList.SetZipLink(archiveLink);
						StartCoroutine(LoadFile());
						return;
					}
				}
				// On failure LoadFile still runs. With no link it skips the download and reports
				// this error through the callback.
				_addResult = new ContentProcessResult(ProcessResultState.Error, string.Format("Unable to get ZIP link, {0}, {1}", httpResult.ResponseString, httpResult.ResponseException != null ? httpResult.ResponseException.Message : string.Empty));
				StartCoroutine(LoadFile());
			}
		}

		/// <summary>
		/// Turns the add list (key path, value version) into a JSON array of paths. For example,
		/// {"a.png":"1.2"} gives ["&lt;folder&gt;/1.2/a.png"], where folder is contentFolderPath
		/// when the version equals the actual bundle version, and MainContentFolder otherwise.
		/// </summary>
		private string BuildZipRequestString(JSONObject jListObj)
		{
			string filePath = string.Empty;
            foreach (var pair in jListObj)
            {
                filePath = string.Format("{0}\"{1}/{2}/{3}\",", filePath, BuildDataSettings.Get.ActualVersionBundle.Equals(pair.Value.Str) ? BuildDataSettings.Get.contentFolderPath : ContentConsts.MainContentFolder, pair.Value.Str, pair.Key);
            }
            // Drops the trailing comma. CheckZipLink calls this only when the add list has
            // entries, so there is always a comma to drop.
            filePath = filePath.Substring(0, filePath.Length - 1);
            if (_enableLog)
                Debug.Log(string.Format("<color={0}>ContentDownloadComponent ConvertListToZip [{1}]</color>", LogColor, filePath));
            return string.Format("[{0}]", filePath);
		}

		private IEnumerator LoadFile()
		{
			// Captured before the wait so that a later ProcessList call can be detected
			// afterwards.
			int generation = _loadGeneration;
			if (_currentList.IsProcessingRequired(ListType.Add) && !string.IsNullOrEmpty(_currentList.GetZipLink()))
			{
				if (_enableLog)
					Debug.Log(string.Format("<color={0}>ContentDownloadComponent load list{1}: {2}</color>", LogColor, _currentList.ListId, _currentList.GetZipLink())); 
				_currentFile = _currentList.GetZipLink();
                // The local name is the link without ArchivePrefix and the one separator after it,
                // or the link itself when it lacks the prefix. It is appended to the documents
                // path.
                _currentLocalFile = _currentList.GetZipLink().StartsWith(ArchivePrefix) ? _currentList.GetZipLink().Substring(ArchivePrefix.Length + 1) : _currentList.GetZipLink();

                // From Pause, a local file that already exists completes at once instead of
                // resuming the download.
                if (_currentState == DownloadStatusEnum.Pause)
				{
					_currentState = DownloadStatusEnum.Run;
                    if (File.Exists(ApplicationInfo.PathForDocumentsFile() + _currentLocalFile))
                        FileLoaded(DownloadStatusEnum.Complete, null);
                    else
					    _downloader.Resume();
				}
				else
				{
					_currentState = DownloadStatusEnum.Run;
					if (_enableLog)
						Debug.Log(string.Format("<color={0}>ContentDownloadComponent load{1}</color>", LogColor, _currentFile)); 
					_downloader.LoadFile(_currentFile, ApplicationInfo.PathForDocumentsFile() + _currentLocalFile, ProgressCallback, FileLoaded);
				}
			}
			else
			{
				if (_enableLog)
					Debug.Log(string.Format("<color={0}>ContentDownloadComponent LoadFile</color>", LogColor)); 
			}

			// Polls once per frame until FileLoaded or an abort leaves Run. If no download was
			// started, the state is not Run and the loop is skipped.
			while (_currentState == DownloadStatusEnum.Run)
			{
				yield return null;
			}

			if (_currentState != DownloadStatusEnum.Abort && _processListCallback != null && generation == _loadGeneration)
			{
				_listId = -1;
                if(_currentList.IsMandatory && PermanentSingleton<LoadingController>.Instance.Showed)
                    PermanentSingleton<LoadingController>.Instance.View.ShowPercentRoot(false);
				// An error in _addResult takes precedence. Otherwise a Pause state gives an Error
				// "Pause", and any other end state gives Ok.
				_processListCallback(_currentList, _addResult ?? (_currentState != DownloadStatusEnum.Pause ? (IContentProcessResult)new ContentProcessResult(ProcessResultState.Ok, string.Empty) : new ContentProcessResult(ProcessResultState.Error, "Pause")));
			}
			yield break;
		}

		private void ProgressCallback (float f)
		{
			if (_currentList.IsMandatory)
			{
				if (_curProgress != null)
				{
					_curProgress.UpdateProgress(f);
				}
				// Formats the value as a percent, e.g. 0.4567 gives "45.67%" and 0.5 gives
				// "50.0%". Update then shows it on the loading screen.
				_progressString = f.ToString("#0.0#%");
				_needUpdateProgress = true;
			}
		}

		private void FileLoaded (DownloadStatusEnum result, object analyticsInfo)
		{
			if (_enableLog)
				Debug.Log(string.Format("<color={0}>ContentDownloadComponent FileLoaded({1})</color>", LogColor, result)); 

			if (analyticsInfo != null)
			{
				// Only Hashtable info is logged, and it must hold non-null duration, result,
				// progress and description values.
				var info = analyticsInfo as System.Collections.Hashtable;
				if(info != null)
                    PermanentSingleton<global::Controller.AnalyticsController>.Instance.LogContentPackLoaded(string.Format("Pack {0}", _listId), info["duration"].ToString(), info["result"].ToString(), info["progress"].ToString(), info["description"].ToString());
			}

			var fileLoadingSuccess = result == DownloadStatusEnum.Complete;
			if (fileLoadingSuccess)
			{
				// A downloaded zip becomes the single entry of the unpack list, keyed by its full
				// local path with the list id as value.
				if(_currentLocalFile.EndsWith(".zip"))
				{
					var fileObject = new JSONObject
					{
						{
							new  KeyValuePair<string,JSONValue>(string.Format("{0}{1}", ApplicationInfo.PathForDocumentsFile(), _currentLocalFile), _currentList.ListId)
						}
					};
					_currentList.SetList(ListType.Unpack, fileObject);
				}
				// Removes the add entry keyed by the downloaded link.
				_currentList.GetList(ListType.Add).Remove(_currentFile);
			}
			else
			{
				_addResult = new ContentProcessResult(ProcessResultState.Error, string.Format("FileLoaded result = {0}", result));
			}
			// Set on both success and failure, which ends LoadFile's wait loop.
			_currentState = DownloadStatusEnum.Complete;
		}

		private void Update ()
		{
			// The flag is set by ProgressCallback, so the text is sent at most once per frame.
			if (_needUpdateProgress)
			{
				_needUpdateProgress = false;
				if(PermanentSingleton<LoadingController>.Instance.Showed)
					PermanentSingleton<LoadingController>.Instance.UpdatePercent(_progressString);
			}
		}

		/// <summary>
		/// Picks the first item in the download group that is still under 10% progress. Without a
		/// group or such an item, it creates a new downloadContent1 progress.
		/// </summary>
		private IProgressItem GetCurrentProgress()
		{
			var progressItem = GetGroupProgress();
			if (progressItem != null) 
			{
				foreach(var item in progressItem.Progresses)
				{
					if(item.Progress < 0.1f)
						return item;
				}
			}
			return new SimpleProgress(ProgressType.downloadContent1);
		}

		/// <summary>
		/// Null when the progress controller has no loading group.
		/// </summary>
		private ProgressGroup GetGroupProgress()
		{
			ProgressGroup downloadProgress = null;
			var progressController = PermanentSingleton<ProgressBarController>.Instance;
			var loadingGroup = (LoadingProgress)progressController.GetProgressItem(ProgressType.LoadingProgress);
			if (loadingGroup != null)
			{
				downloadProgress = (ProgressGroup)loadingGroup.GetProgressItem(ProgressType.downloadContent);
			}
			return downloadProgress;
		}
    }
}
