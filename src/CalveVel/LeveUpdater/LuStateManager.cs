/*
 * Keeps, in PlayerPrefs, the level ids still to download and the highest change-log version
 * applied. Init resets both when the build's bundle version changes, loads them and starts a
 * coroutine. That coroutine fetches the change log, merges ids from newer entries, then calls the
 * completion callback. LuController reads a copy through GetLevelsList and removes each finished
 * id with UpdateLevelsList, which saves again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;
using UnityEngine;

namespace CalveVel.LeveUpdater
{
	public sealed class LuStateManager : ILuStateManager
	{
		/// <summary>
		/// Entries at or below this version are ignored.
		/// </summary>
		private Version _currentLevelsVersion;
		private List<string> _levelsList;
		private Action _initComplete;
		private string _version;
		private bool _enableLog = false;

		public void Init(MonoBehaviour parentObject, Action initComplete)
		{
			_initComplete = initComplete;

			if (PlayerPrefs.HasKey(LuConsts.BUNDLE_VERSION_KEY))
			{
				_version = PlayerPrefs.GetString(LuConsts.BUNDLE_VERSION_KEY);
			}

			// A changed or never-stored bundle version clears the saved version and list, so the
			// new bundle starts from 0.0.0 with no pending ids.
			if (_version != BuildDataSettings.Get.ActualVersionBundle)
			{
				if (PlayerPrefs.HasKey(LuConsts.CURRENT_VERSION_KEY))
				{
					PlayerPrefs.DeleteKey(LuConsts.CURRENT_VERSION_KEY);
				}

				if (PlayerPrefs.HasKey(LuConsts.LEVELS_LIST_KEY))
				{
					PlayerPrefs.DeleteKey(LuConsts.LEVELS_LIST_KEY);
				}

				_version = BuildDataSettings.Get.ActualVersionBundle;
				PlayerPrefs.SetString(LuConsts.BUNDLE_VERSION_KEY, _version);
			}

			_currentLevelsVersion = PlayerPrefs.HasKey(LuConsts.CURRENT_VERSION_KEY) ? new Version(PlayerPrefs.GetString(LuConsts.CURRENT_VERSION_KEY)) : new Version("0.0.0");
			// Stored as one comma-joined string, "a,b" loading as ["a","b"]; ids must not contain
			// commas.
			_levelsList = !PlayerPrefs.HasKey(LuConsts.LEVELS_LIST_KEY) ? new List<string>() : PlayerPrefs.GetString(LuConsts.LEVELS_LIST_KEY).Split(',').ToList();

			if (_enableLog)
			{
				Debug.LogFormat("<color=yellow>LuStateManager init, _currentLevelsVersion = {0}, _levelsList.Count = {1}. PlayerPrefs = {2}</color>", _currentLevelsVersion, _levelsList.Count, PlayerPrefs.GetString(LuConsts.LEVELS_LIST_KEY));
			}

			// The list is final only when the completion callback runs from this coroutine, not
			// when Init returns.
			parentObject.StartCoroutine(GetRemoteLevelsList());
		}

		public List<string> GetLevelsList()
		{
			// A copy, so the downloader removing ids from its list leaves this one intact.
			return new List<string>(_levelsList);
		}

		public void UpdateLevelsList(string levelId)
		{
			if (_enableLog)
			{
				Debug.LogFormat("<color=yellow>LuStateManager UpdateLevelsList {0}</color>", levelId);
			}

			// An unknown id, such as a second report of the same level, changes and saves nothing.
			if(_levelsList.Contains(levelId))
			{
				_levelsList.Remove(levelId);
				if (_enableLog)
				{
					Debug.LogFormat("<color=yellow>LuStateManager list updated, now it is {0} long</color>", _levelsList.Count);
				}
				SaveList();
			}
			else
			{
				if (_enableLog)
				{
					Debug.LogFormat("<color=red>LuStateManager got unknown {0}</color>", levelId);
				}
			}
		}

		private IEnumerator GetRemoteLevelsList()
		{
			var updateListPath = String.Format("{0}uploads/bbirdsv/Content/{1}/{2}", LuConsts.XSF_URL, _version, LuConsts.CHANGELIST_FILENAME);
			if (_enableLog)
			{
				Debug.LogFormat("<color=yellow>LuStateManager GetRemoteLevelsList from {0}</color>", updateListPath);
			}

			var wwwRequest = new WWW(updateListPath);

			var startTime = Time.realtimeSinceStartup;

			// Waits at most LU_REQUEST_TIMEOUT seconds of real time, checking once per frame; a
			// slower reply is not parsed.
			while (!wwwRequest.isDone && Time.realtimeSinceStartup - startTime <= LuConsts.LU_REQUEST_TIMEOUT)
			{
				yield return null;
			}

			if (_enableLog)
			{
				Debug.LogFormat("<color=yellow>LuStateManager GetRemoteLevelsList response = {0}, err = {1}</color>", !wwwRequest.isDone ? "NULL" : wwwRequest.text, !wwwRequest.isDone ? "NULL" : wwwRequest.error);
			}

			if (Time.realtimeSinceStartup - startTime <= LuConsts.LU_REQUEST_TIMEOUT && String.IsNullOrEmpty(wwwRequest.error))
			{
				ParseChangeList(wwwRequest.text);
			}

			yield return new WaitForEndOfFrame();

			// Runs after success, failure or timeout alike, so ids pending from earlier runs are
			// still downloaded when the fetch fails.
			if (_initComplete != null)
			{
				if (_enableLog)
				{
					Debug.LogFormat("<color=yellow>LuStateManager Init complete</color>");
				}
				_initComplete();
			}
		}

		private void ParseChangeList(string wwwRequestText)
		{
			if (_enableLog)
			{
				Debug.LogFormat("<color=yellow>LuStateManager ParseChangeList</color>");
			}

			// Expects {"changeLog":[{"version":"1.2.0","levels":["a","b"]}]}.
			var levelsArr = JSONObject.Parse(wwwRequestText).GetArray(LuConsts.JSON_ARRAY_KEY);
			if (levelsArr != null)
			{
				var alteredData = false;

				foreach (var v in levelsArr)
				{
					var versionStr = v.Obj.GetString(LuConsts.JSON_VERSION_KEY);
					if (versionStr != null)
					{
						try
						{
							var version = new Version(versionStr);

							// Entries must be ascending: from 1.0, entries 1.2 then 1.1 apply 1.2
							// and skip 1.1 as older. Ids repeated across entries are added once.
							if (_currentLevelsVersion.CompareTo(version) < 0)
							{
								var ids = v.Obj.GetArray(LuConsts.JSON_LEVELS_KEY);
								if (ids != null)
								{
									foreach (var idJson in ids)
									{
										if (!_levelsList.Contains(idJson.Str))
										{
											_levelsList.Add(idJson.Str);
											if (_enableLog)
											{
												Debug.LogFormat(" add {0}", idJson.Str);
											}
										}
									}
								}

								if (_enableLog)
								{
									Debug.LogFormat("<color=yellow>_currentLevelsVersion set to {0}</color>", version);
								}
								_currentLevelsVersion = version;
								alteredData = true;
							}
						}
						catch
						{
							// A version System.Version rejects, such as "1", ends the parse
							// without saving; entries merged before it stay only in memory.
							Debug.LogErrorFormat("Unable to parse {0}!", v);
							return;
						}
					}
					else
					{
						Debug.LogErrorFormat("Malformed {0} in {1} version! {2}", LuConsts.CHANGELIST_FILENAME, _version, v);
						return;
					}
				}

				// Saves only when some entry was newer.
				if (alteredData)
				{
					SaveState();
				}
			}
		}

		private void SaveState()
		{
			if (_enableLog)
			{
				Debug.LogFormat("<color=yellow>LuStateManager SaveState</color>");
			}

			SaveVersion();
			SaveList();
		}

		private void SaveVersion()
		{
			if (_enableLog)
			{
				Debug.LogFormat("<color=yellow>LuStateManager SaveVersion {0}</color>", _currentLevelsVersion);
			}
			PlayerPrefs.SetString(LuConsts.CURRENT_VERSION_KEY, _currentLevelsVersion.ToString());
		}

		private void SaveList()
		{
			var listStr = LevelsListToString();
			// An empty list deletes the key rather than storing "", which Split would load back as
			// one empty id.
			if (!String.IsNullOrEmpty(listStr))
			{
				if (_enableLog)
				{
					Debug.LogFormat("<color=yellow>LuStateManager SaveList {0}</color>", listStr);
				}
				PlayerPrefs.SetString(LuConsts.LEVELS_LIST_KEY, listStr);
			}
			else
			{
				PlayerPrefs.DeleteKey(LuConsts.LEVELS_LIST_KEY);
			}
		}

		private string LevelsListToString()
		{
			string listStr = null;
			if (_levelsList != null && _levelsList.Count > 0)
			{
				foreach (var str in _levelsList)
				{
					// ["a","b"] gives "a,b"; an empty list gives null.
					listStr = String.Format("{0}{1}{2}", listStr, listStr == null ? String.Empty : ",", str);
				}
			}

			if (_enableLog)
			{
				Debug.LogFormat("<color=yellow>LevelsListToString = {0}</color>", listStr);
			}

			return listStr;
		}
	}
}
