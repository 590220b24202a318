using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Assets.Scripts.CalveVel.Download;
using Boomlagoon.JSON;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using CalveVel.Application;
using CalveVel.Download.Components;
using CalveVel.Download.Model;
using CalveVel.Download.Model.Components;
using CalveVel.Helpers.FileSystem;
using CalveVel.Helpers.FileSystem.Model;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;

namespace CalveVel.Download
{
	/// <summary>
	/// Builds one change list per pack: restored from prefs, or built from the upload paths missing
	/// on disk and then merged with the server update lists.
	/// </summary>
	sealed class ContentListManager : IContentListManager
	{
		private string _fromVersion;
		private Action<IContentChangeList[]> _listsCreatedCallback;
		private JSONArray _changeListIds;
		/// <summary>
		/// Substituted into the {0} placeholder of content paths. Disk checks use an empty string
		/// instead, because docPath already points at the data root.
		/// </summary>
#if UNITY_IOS
		private const string PlatformPrefix = "Ios/";
#else
		private const string PlatformPrefix = "Android/";
#endif
		private IContentChangeList[] _changeListArray;
		private string _storedBundleId;
		private Action<IContentChangeList> _storedGetListCallback;
		private IContentListMerger _listMerger;
		private IFileVersionManager _versionManager;
		private MonoBehaviour _parentReference;

#pragma warning disable
		private readonly bool _enableLog;
		const string LogColor = "yellow";
#pragma warning restore
		
		public void Init(IFileVersionManager versionManager, MonoBehaviour parentReference)
		{
			_versionManager = versionManager;
			_parentReference = parentReference;
			_changeListArray = new IContentChangeList[ContentConsts.PacksCount];
			_listMerger = new ContentListMerger();
			_listMerger.Init(PlatformPrefix, versionManager);
		}

		public void GetFileLists(string fromVersion, Action<IContentChangeList[]> listsCreatedCallback)
		{
			if (_enableLog)
			{
				Debug.Log(string.Format("<color={0}>ContentListManager GetFileLists({1} creating)</color>", LogColor, fromVersion));
			}
			_fromVersion = fromVersion;
			_listsCreatedCallback = listsCreatedCallback;
			CheckFiles();	
		}

		public void GetListByItem(string bundleId, Action<IContentChangeList> getListCallback)
		{
			if (_changeListArray != null && Array.TrueForAll(_changeListArray, list => list != null))
			{
				// The bundle id is used as a format string. It must contain {0} for the platform
				// prefix to be inserted.
				string request = string.Format(bundleId, PlatformPrefix);
				foreach (IContentChangeList changeList in _changeListArray)
				{
					if (changeList != null && changeList.IsProcessingRequired(ListType.Add) && changeList.GetList(ListType.Add, false).ContainsKey(request))
					{
						if (getListCallback != null)
						{
							getListCallback(changeList);
						}
						return;
					}
				}
				if (getListCallback != null)
				{
					getListCallback(null);
				}
			}
			else
			{
				// While lists are not yet built, the request is stored and replayed once they are.
				// Only one pending request is kept.
				_storedBundleId = bundleId;
				_storedGetListCallback = getListCallback;
				GetFileLists(ContentConsts.DefaultContentVersion, ListsCreatedCallback);
			}
		}

		private void ListsCreatedCallback(IContentChangeList[] obj)
		{
			if (!String.IsNullOrEmpty(_storedBundleId))
			{
				GetListByItem(_storedBundleId, _storedGetListCallback);
			}
		}

		private void CheckFiles()
		{
			if (_enableLog)
			{
				Debug.Log(string.Format("<color={0}>ContentListManager CheckFiles</color>", LogColor));
			}
			string docPath = ApplicationInfo.PathForDocumentsFile();
			int readyListCounter = 0;

			for (int i = 0; i < ContentConsts.PacksCount; i++)
			{
				// This is reset on every pass, so the comparison always starts from "0.0.0" and
				// the argument passed to GetFileLists is not used for it.
				_fromVersion = ContentConsts.DefaultContentVersion;
				string listId = String.Format("ChangeList_{0}", i);
				if (ObscuredPrefs.HasKey(listId))
				{
					if (_enableLog)
					{
						Debug.Log(string.Format("<color={0}>ContentListManager {1} is created already, restore from prefs)</color>", LogColor, listId));
					}
					// A saved list is taken as ready as it is. Only when all 13 are restored is
					// the server request skipped.
					_changeListArray[i] = new ContentChangeList(JSONObject.Parse(ObscuredPrefs.GetString(listId)), _versionManager);
					readyListCounter++;
				}
				else
				{
					if (_enableLog)
					{
						Debug.Log(string.Format("<color={0}>ContentListManager CheckFiles({1} creating)</color>", LogColor, i));
					}
					_changeListArray[i] = new ContentChangeList(i, _versionManager);

					string[] paths = ContentConsts.GetUploadPaths(i);
					if (paths != null)
					{
						for (int j = 0, pLength = paths.Length; j < pLength; j++)
						{
							// A file missing under docPath is queued for Add at version "0.0.0",
							// so any server version is newer than it.
							string filePath = string.Format(paths[j], string.Empty);
							if (!File.Exists(Path.Combine(docPath, filePath)))
							{
								_changeListArray[i].AddListItem(ListType.Add, new KeyValuePair<string, JSONValue>(String.Format(paths[j], PlatformPrefix), "0.0.0"));
							}
						}
					}
				}
			}

			// If even one list is new, the server update data is fetched for all packs.
			if (readyListCounter < ContentConsts.PacksCount)
			{
				_parentReference.StartCoroutine(CheckVersions());
			}
			else
			{
				if (_enableLog)
				{
					Debug.Log(string.Format("<color={0}>ContentListManager all lists / locations are prepared;</color>", LogColor));
				}
				_listsCreatedCallback(_changeListArray);
			}
		}

		private IEnumerator CheckVersions()
		{
			// Waiting one frame lets the caller finish initialising before the network request
			// starts.
			yield return new WaitForEndOfFrame();
			if (_enableLog)
			{
				Debug.Log(string.Format("<color={0}>ContentListManager CheckVersions()</color>", LogColor));
			}
			Version currVersion = new Version(_fromVersion);
			Version actVersion = new Version(BuildDataSettings.Get.ActualVersionBundle);
			// When the versions are equal, no callback is ever invoked.
			if (actVersion.CompareTo(currVersion) > 0)
			{
				PermanentSingleton<XSFHttpManager>.Instance.GetFileAsJson(ContentConsts.UpdateDataUrl, UpdateDataReceived, null, FileRequestMode.Remote);
			}
			else if (actVersion.CompareTo(currVersion) < 0)
			{
				InvokeErrorCallback(string.Format("Current content version ({0}) is grether than required ({1}); clear Assets/Data folder and restart application;", _fromVersion, BuildDataSettings.Get.ActualVersionBundle));
			}
		}

		private void UpdateDataReceived(HttpResult result)
		{
			if (result.ResponseState == HttpResult.ResponseStatesEnum.OK)
			{
				if (_enableLog)
				{
					Debug.Log(string.Format("<color={0}>ContentListManager UpdateListsReceived({1})</color>", LogColor, result.ResponseString));
				}
				JSONObject json = JSONObject.Parse(result.ResponseString);
				if (json != null)
				{
					FindChangeLists(json);
					return;
				}
			}
			InvokeErrorCallback(string.Format("XSF Error !!! Unable to parse update data. Unable to update! Request error: {0}", result.ResponseException));
		}

		private void FindChangeLists(JSONObject updateData)
		{
			if (_enableLog)
			{
				Debug.Log(string.Format("<color={0}>ContentListManager FindChangeLists({1}) from {2} to {3}</color>", LogColor, updateData, _fromVersion, BuildDataSettings.Get.ActualVersionBundle));
			}
			if (!updateData.ContainsKey("UpdateLists"))
			{
				Debug.LogException(new Exception("updateData don`t contain field UpdateLists!!!"));
			}

			JSONArray updateLists = updateData.GetArray("UpdateLists");
			int length = updateLists.Length;
			Version from = new Version(_fromVersion);
			Version to = new Version(BuildDataSettings.Get.ActualVersionBundle);

			bool fromVersionIsOnChangeList = false;
			_changeListIds = new JSONArray();

			for (int i = 0; i < length; i++)
			{
				// The update lists are expected in ascending order. Selection starts at the first
				// list that begins at the current version or ends after it. It then takes later
				// lists until one ends past the target, and stops early when the first list
				// already ends at the target.
				Version listFrom = new Version(updateLists[i].Obj.GetString("from"));
				Version listTo = new Version(updateLists[i].Obj.GetString("to"));
				if (!fromVersionIsOnChangeList)
				{
					if (from.CompareTo(listFrom) == 0 || from.CompareTo(listTo) < 0)
					{
						fromVersionIsOnChangeList = true;
						_changeListIds.Add(updateLists[i].Obj.GetString("id"));

						if (to.CompareTo(new Version(updateLists[i].Obj.GetString("to"))) == 0)
						{
							break;
						}
					}
				}
				else
				{
					if (to.CompareTo(listTo) >= 0)
					{
						_changeListIds.Add(updateLists[i].Obj.GetString("id"));
					}
					else
					{
						break;
					}
				}
			}
			// A version field sent by the server overrides the build version. Only packs older
			// than it are updated.
			Version listVersion = new Version(BuildDataSettings.Get.ActualVersionBundle);
			if (updateData.ContainsKey("UpdateDataVersion"))
			{
				listVersion = new Version(updateData.GetString("UpdateDataVersion"));
			}

			List<IContentChangeList> updateableLists = new List<IContentChangeList>();
			for (int i = 0; i < ContentConsts.PacksCount; i++)
			{
				// For example, a pack at 1.2.0 with listVersion 1.3.0 is updated, while a pack at
				// 1.3.0 is left alone.
				if (_changeListArray[i].ContentVersion.CompareTo(listVersion) < 0)
				{
					updateableLists.Add(_changeListArray[i]);
				}
			}

			ProcessChangeListPaths(updateData.GetObject("Content"), 0, updateableLists, listVersion);
		}

		private void ProcessChangeListPaths(JSONObject updateDataContent, int changelistId, List<IContentChangeList> updateableLists, Version version)
		{
			if (_enableLog)
			{
				Debug.Log(string.Format("<color={0}>ContentListManager ProcessChangeListPaths({1})</color>", LogColor, _changeListIds.Length <= 0 ? "_changeListIds is empty" : _changeListIds[changelistId].Str));
			}
			// Change lists are merged in order through recursion, so later ones override earlier
			// ones. A missing id aborts with an error.
			if (_changeListIds.Length > changelistId && updateDataContent.ContainsKey(_changeListIds[changelistId].Str))
			{
				updateableLists = _listMerger.MergeFileLists(updateDataContent.GetObject(_changeListIds[changelistId].Str), updateableLists);
				if (changelistId + 1 >= _changeListIds.Length)
				{
					InvokeCallback(updateableLists, version);
					return;
				}
				else
				{
					ProcessChangeListPaths(updateDataContent, changelistId + 1, updateableLists, version);
				}
			}
			else
			{
				if (_changeListIds.Length == 0)
				{
					InvokeCallback(updateableLists, version);
				}
				else
				{
					InvokeErrorCallback(string.Format("Unable to get changelist! {0}", (_changeListIds.Length <= changelistId ? string.Format("_changeListIds.Length = {0}, but counter = {1}", _changeListIds.Length, changelistId) : _changeListIds[changelistId].Str)));
				}
			}
		}

		private void InvokeCallback(List<IContentChangeList> updateableLists, Version version)
		{
			if (_enableLog)
			{
				Debug.Log(string.Format("<color={0}>ContentListManager all change lists are merged, convert add lists to zip links</color>", "red"));
			}
			foreach (IContentChangeList list in updateableLists)
			{
				// Every updated pack is stamped with the overall version, even one that no change
				// list touched.
				list.SetContentVersion(version);
			}
			if (_listsCreatedCallback != null)
			{
				_listsCreatedCallback(_changeListArray);
			}
		}

		private void InvokeErrorCallback(string exception)
		{
			if (_enableLog)
			{
				Debug.Log(string.Format("<color={0}>ContentListManager InvokeErrorCallback [{1}]</color>", LogColor, _listsCreatedCallback != null));
			}
			Debug.LogException(new Exception(string.Format("InvokeErrorCallback exception = {0}", exception)));
			if (_listsCreatedCallback != null)
			{
				// A null array tells the controller that list creation failed.
				_listsCreatedCallback(null);
			}
		}
	}
}
