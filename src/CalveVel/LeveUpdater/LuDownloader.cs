/*
 * Refreshes level files that already exist in a local data folder, with at most
 * LuConsts.MAX_NUMBER_OF_REQS requests at once. CheckLevelsList and ProcessLevelsList drain the
 * list handed to GetLevels one id at a time into CreateWwwRequest, which starts a download into a
 * temporary file. A coroutine on the parent MonoBehaviour polls finished requests each frame.
 * ProcessCompleteRequest then moves the file into place, reports the id and calls CheckLevelsList
 * to continue. Init must run before GetLevels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace CalveVel.LeveUpdater
{
	public sealed class LuDownloader : ILuDownloader
	{
		private Action<string> _levelLoadedCallback;
		private Action _allLevelsLoadedCallback;
		private MonoBehaviour _parentObject;
		private List<string> _levelsList;
		/// <summary>
		/// Id taken from _levelsList but not yet requested; it stays set while all request slots
		/// are busy and is retried after a completion.
		/// </summary>
		private string _currentLevelId;
		private Coroutine _downloadCoroutine;
		/// <summary>
		/// Set when the list is drained and nothing is pending; it ends the polling loop and lets
		/// ProcessLevelsList start a fresh coroutine for a later batch.
		/// </summary>
		private bool _coroutineStopFlag;
		private Dictionary<string, UnityWebRequest> _requestsCollection;
		private string _dataFolderPath;
		private string _version;
		private bool _enableLog = false;

		public void Init(MonoBehaviour parentObject)
		{
			if (_enableLog)
			{
				Debug.LogFormat("<color=orange>LuDownloader.Init</color>");
			}
			_version = BuildDataSettings.Get.ActualVersionBundle;
			_requestsCollection = new Dictionary<string, UnityWebRequest>();
			BuildDataFolderPath();
			_parentObject = parentObject;
		}

		public void GetLevels(List<string> levelsList, Action<string> levelLoadedCallback, Action allLevelsLoadedCallback)
		{
			if (_enableLog)
			{
				Debug.LogFormat("<color=orange>LuDownloader.GetLevels({0} levels)</color>", levelsList.Count);
			}
			_levelLoadedCallback = levelLoadedCallback;
			_allLevelsLoadedCallback = allLevelsLoadedCallback;

			// Held by reference and emptied by RemoveAt, so LuController passes the copy returned
			// by GetLevelsList.
			_levelsList = levelsList;
			CheckLevelsList();
		}

		private void ProcessLevelsList()
		{
			if (_enableLog)
			{
				Debug.LogFormat("<color=orange>LuDownloader.ProcessLevelsList (_requestsCollection.Count = {0})</color>", _requestsCollection.Count);
			}

			if (_requestsCollection.Count < LuConsts.MAX_NUMBER_OF_REQS)
			{
				// A new id is taken only when none is waiting, so an id left over while slots were
				// full goes first.
				if (String.IsNullOrEmpty(_currentLevelId) && _levelsList.Count > 0)
				{
					_currentLevelId = _levelsList[0];
					_levelsList.RemoveAt(0);

					// Starts polling for the first id of a batch or after the previous loop was
					// told to stop; otherwise the running loop picks up the new request.
					if (_downloadCoroutine == null || _coroutineStopFlag)
					{
						if (_downloadCoroutine != null)
						{
							_parentObject.StopCoroutine(_downloadCoroutine);
						}
						_coroutineStopFlag = false;
						_downloadCoroutine = _parentObject.StartCoroutine(DownloadLevelCoroutine());
					}
				}

				if (!String.IsNullOrEmpty(_currentLevelId))
				{
					CreateWwwRequest();
				}
			}
		}

		private void CheckLevelsList()
		{
			if (_enableLog)
			{
				Debug.LogFormat("<color=orange>LuDownloader.CheckLevelsList, list.Count = {0}, currLevelId = {1}</color>", _levelsList.Count, _currentLevelId);
			}

			// A waiting id counts as work; while requests are pending, their completion calls back
			// here later.
			if (_levelsList.Count > 0 || !String.IsNullOrEmpty(_currentLevelId))
			{
				ProcessLevelsList();
			}
			else
			{
				if (_requestsCollection.Count == 0)
				{
					_coroutineStopFlag = true;
					if (_allLevelsLoadedCallback != null)
					{
						_allLevelsLoadedCallback();
					}
				}
				else
				{
					if (_enableLog)
					{
						Debug.LogFormat("<color=orange>{0} requests are still in progress</color>", _requestsCollection.Count);
					}
				}
			}
		}

		private void CreateWwwRequest()
		{
			if (_enableLog)
			{
				Debug.LogFormat("<color=orange>LuDownloader.CreateWwwRequest (_currentLevelId = {0})</color>", _currentLevelId);
			}

			if (!String.IsNullOrEmpty(_currentLevelId))
			{
				var path = String.Format("{0}{1}", _dataFolderPath, _currentLevelId);
				// Only files already present inside the data folder are refreshed. A missing file,
				// or an id resolving outside the folder such as "../x", is reported as loaded with
				// no request made, which drops it from the pending list.
				if (IsInDataFolder(path) && File.Exists(path))
				{
					if (_requestsCollection.Count < LuConsts.MAX_NUMBER_OF_REQS)
					{
						// Base address, fixed path, bundle version and id; version "1.2" and id
						// "L5" end in "1.2/L5".
						var url = String.Format("{0}uploads/bbirdsv/Content/{1}/{2}", LuConsts.XSF_URL, _version, _currentLevelId);
						if (_enableLog)
						{
							Debug.LogFormat("<color=orange>LuDownloader add WwwRequest({0})</color>", url);
						}

						var www = new UnityWebRequest(url)
						{
							method = "GET",
							downloadHandler = new DownloadHandlerFile(path + ".tmp")
							{
								removeFileOnAbort = true
							}
						};

						_requestsCollection.Add(_currentLevelId, www);
						www.SendWebRequest();
						_currentLevelId = String.Empty;
					}
					else
					{
						if (_enableLog)
						{
							Debug.LogFormat("<color=orange>LuDownloader tries to add WwwRequest, but there is {0} already</color>", LuConsts.MAX_NUMBER_OF_REQS);
						}
					}
				}
				else
				{
					if (_enableLog)
					{
						Debug.LogFormat("<color=orange>{0} is not downloaded yet! Skip it</color>", _currentLevelId);
					}

					if (_levelLoadedCallback != null)
					{
						_levelLoadedCallback(_currentLevelId);
					}
					_currentLevelId = String.Empty;
				}

				// Repeats until the list is empty or all slots are busy, so one call can start
				// several requests; each started or skipped level adds a nested call.
				ProcessLevelsList();
			}
		}

		private List<string> GetCompleteRequests()
		{
			List<string> completedIds = null;

			// Ids are collected first because ProcessCompleteRequest removes dictionary entries,
			// which enumeration does not allow. Returns null rather than an empty list when
			// nothing has finished.
			foreach (var reqKvp in _requestsCollection)
			{
				if (reqKvp.Value == null)
				{
					continue;
				}

				if (reqKvp.Value.isDone)
				{
					if (completedIds == null)
					{
						completedIds = new List<string>();
					}

					if (_enableLog)
					{
						Debug.LogFormat("<color=orange>{0} is complete!</color>", reqKvp.Key);
					}

					completedIds.Add(reqKvp.Key);
				}
			}

			if (_enableLog)
			{
				Debug.LogFormat("<color=orange>{0} of {1} complete!</color>", completedIds == null ? 0 : completedIds.Count, _requestsCollection.Count);
			}

			return completedIds;
		}

		private IEnumerator DownloadLevelCoroutine()
		{
			while (!_coroutineStopFlag)
			{
				var completeReqs = GetCompleteRequests();

				if (completeReqs != null && completeReqs.Count > 0)
				{
					foreach (var req in completeReqs)
					{
						ProcessCompleteRequest(req);
					}
				}

				yield return null;
			}
		}

		private void ProcessCompleteRequest(string requestId)
		{
			if (_enableLog)
			{
				Debug.LogFormat("<color=orange>process downloaded {0}</color>", requestId);
			}

			var request = _requestsCollection[requestId];
			// Needs no transport error and an HTTP status below 400; a 404 fails.
			var succeeded = String.IsNullOrEmpty(request.error) && request.responseCode < 400;

			// The request is disposed before the files are touched, and the temp file is deleted
			// whether or not the download succeeded; a missing temp file counts as failure.
			request.Dispose();
			_requestsCollection.Remove(requestId);

			var path = String.Format("{0}{1}", _dataFolderPath, requestId);
			var tempPath = path + ".tmp";
			if (File.Exists(tempPath))
			{
				if (succeeded)
				{
					File.Copy(tempPath, path, true);
				}
				File.Delete(tempPath);
			}
			else
			{
				succeeded = false;
			}

			// Failed levels are not reported, so LuStateManager keeps them saved for a later run.
			if (succeeded && _levelLoadedCallback != null)
			{
				_levelLoadedCallback(requestId);
			}

			CheckLevelsList();
		}

		private bool IsInDataFolder(string path)
		{
			try
			{
				// The base gets a trailing separator, so "/Game/DataX/a" fails against
				// "/Game/Data/", and the folder itself fails the length test; any path error
				// returns false.
				var basePath = Path.GetFullPath(_dataFolderPath);
				if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
				{
					basePath += Path.DirectorySeparatorChar;
				}
				var fullPath = Path.GetFullPath(path);
				return fullPath.StartsWith(basePath, StringComparison.Ordinal) && fullPath.Length > basePath.Length;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private void BuildDataFolderPath()
		{
			// Mobile uses persistentDataPath; elsewhere the folder sits beside the data folder,
			// e.g. dataPath "/Game/Game_Data" gives "/Game/Data/".
			if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer || UnityEngine.Application.platform == RuntimePlatform.Android)
			{
				_dataFolderPath = String.Format("{0}{1}", UnityEngine.Application.persistentDataPath, "/Data/");
			}
			else
			{
				string dataPath = UnityEngine.Application.dataPath;
				dataPath = dataPath.Substring(0, dataPath.LastIndexOf('/'));
				_dataFolderPath = String.Format("{0}{1}", dataPath, "/Data/");
			}
		}
	}
}
