/*
 * Keeps one content change list from the server: up to three JSON file lists (files to add, files
 * to remove and archives to unzip), a processing result for each list, and the archive link,
 * content version, pack id and progress step. Lists are filled by SetList or AddListItem, or
 * restored from saved JSON. A downloader reports each finished list through ListProcessed, and a
 * successful unzip or remove then updates per-file versions in the version manager. Every save
 * writes the whole state to ObscuredPrefs under ChangeList_{ListId}, and the JSON constructor
 * reads that state back. ProcessResult reports on the first list that still needs work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.CalveVel.Download;
using CodeStage.AntiCheat.ObscuredTypes;
using Boomlagoon.JSON;
using UnityEngine;
using CalveVel.Download.Model;
using CalveVel.Download.Model.Components;
using CalveVel.Helpers.FileSystem.Model;

namespace CalveVel.Download.Components
{
	/// <summary>
	/// objects of this class contain and manage content change list that
	/// received from server. List contains type, link to download archive
	/// and status of adding or removing procedure. Also this object store
	/// changed files in JSON objects
	/// </summary>
	class ContentChangeList : IContentChangeList
	{
		private string _zipLinkUrl;
		/// <summary>
		/// Indexed by (int)ListType. ListToJson stores slot 0 as AddFileList, slot 1 as
		/// RemoveFileList and slot 2 as UnzipFileList. A slot stays null until a list is set, added
		/// to or restored.
		/// </summary>
		private readonly JSONObject[] _fileList = new JSONObject[3];
		private System.Version _contentVersion = new System.Version("0.0.0");
		/// <summary>
		/// One result per list slot, with the same indexing as _fileList. All start as
		/// NotProcessed, so a fresh non-empty list counts as pending.
		/// </summary>
		private readonly IContentProcessResult[] _processResults = new[]
		{
			new ContentProcessResult(ProcessResultState.NotProcessed, string.Empty),
			new ContentProcessResult(ProcessResultState.NotProcessed, string.Empty),
			new ContentProcessResult(ProcessResultState.NotProcessed, string.Empty)
		};

		private readonly IFileVersionManager _versionManager;

		private readonly bool _enableLog = false;
		private const string LogColor = "#CC66FF";

		public ContentChangeList(int id, IFileVersionManager versionManager, bool isMandatory = false)
		{
			if (_enableLog)
				Debug.Log(string.Format("<color={0}>ContentChangeList ContentChangeList - new</color>", LogColor));

			ListId = id;
			_versionManager = versionManager;
			IsMandatory = isMandatory;
		}

		/// <summary>
		/// Restores a list saved by SaveList. ListId and the other fields come from the JSON, not
		/// from arguments.
		/// </summary>
		public ContentChangeList (JSONObject restoredList, IFileVersionManager versionManager)
		{
			_versionManager = versionManager;
			JsonToList(restoredList);
		}

		public int ListId { get; private set; }
		public bool IsMandatory { get; private set; }
		public int PackId { get; private set; }

		public Version ContentVersion
		{
			get { return _contentVersion; }
			private set { _contentVersion = value; }
		}

		public void SetList(ListType type, JSONObject fileList)
		{
			_fileList[(int) type] = fileList;
		}

		/// <summary>
		/// Add file to list
		/// </summary>
		/// <param name="type">Addition or removing</param>
		/// <param name="item">key is path to file, value is a version of file</param>
		/// <param name="zipItem">File is part of archive</param>
		public void AddListItem(ListType type, KeyValuePair<string, JSONValue> item, bool zipItem = false)
		{
			// Creates the slot on first use, so callers need not call SetList first.
			if(_fileList[(int)type] == null)
				_fileList[(int)type] = new JSONObject();
			// Overwritten on every call, so the flag of the last added item is the one that gets
			// saved.
			ZippedContent = zipItem;
			_fileList[(int)type].Add(item);
		}

		public void SetContentVersion(System.Version version)
		{
			if (_enableLog)
				Debug.Log(string.Format("<color={0}>ContentChangeList {1} SetContentVersion {2}</color>", LogColor, ListId, version));

			ContentVersion = version;
			// Persists at once, so the new version survives a restart even before any list is
			// processed.
			SaveList();
		}

		public void SetMandatoryFlag()
		{
			IsMandatory = true;
			if (CheckListNotEmpty(ListType.Add))
			{
				// Each file's share of progress, e.g. an add list of 4 entries gives 0.25.
				ProgressStep = 1f / _fileList[(int) ListType.Add].Count();
			}
		}

		public void SetZipLink(string newLink)
		{
			if (_zipLinkUrl != null && _zipLinkUrl == newLink)
				return;
			_zipLinkUrl = newLink;
		}

		public string GetZipLink()
		{
			return _zipLinkUrl;
		}

		public JSONObject GetList(ListType type, bool notNull = false)
		{
			// With notNull, a missing list yields a new empty object that is not stored, so items
			// added to it are not kept.
			return notNull && _fileList[(int) type] == null ? new JSONObject() : _fileList[(int) type];
		}

		public void SetTotalItemsCount(int totalCount, int packId)
		{
			// Float division: a totalCount of 8 gives 0.125, and 0 gives positive infinity.
			ProgressStep = 1f / totalCount;
			PackId = packId;
		}

		/// <summary>
		/// A list needs processing when it has entries and its result is not Ok. Both NotProcessed
		/// and Error count as pending.
		/// </summary>
		public bool IsProcessingRequired(ListType listType)
		{
			if (!CheckListNotEmpty(listType))
			{
				if (_enableLog)
					Debug.Log(string.Format("<color={0}>IsProcessingRequired for {1} = false, list is empty </color>", LogColor, listType));

				return false;
			}

			if (_processResults[(int) listType].State == ProcessResultState.Ok)
			{
				if (_enableLog)
					Debug.Log(string.Format("<color={0}>IsProcessingRequired for {1} = false, list is processed </color>", LogColor, listType));

				return false;
			}

			return true;
		}

		public void SaveList()
		{
			if (_enableLog)
				Debug.Log(string.Format("<color={0}>ContentChangeList save ChangeList_{1}: {2}</color>", "red", ListId, ListToJson()));

			ObscuredPrefs.SetString(string.Format("ChangeList_{0}", ListId), ListToJson().ToString());
		}

		public void ListProcessed(ListType listType, IContentProcessResult processResult)
		{
			if (_enableLog)
				Debug.Log(string.Format("<color={0}>ContentChangeList SaveListToPrefs({1}) - {2}, {3}</color>", LogColor, ListId, listType, processResult.State));
			
			if (processResult.State == ProcessResultState.Ok)
			{
				// After a successful unzip, every file in the add list is recorded with its
				// version string in the version manager, in one batch.
				if (listType == ListType.Unpack && _fileList[(int) ListType.Add] != null)
				{
					var lst = new Dictionary<string, string>();
					foreach (var item in _fileList[(int) ListType.Add])
					{
						if (_enableLog)
							Debug.Log(string.Format("<color={0}>add {1} - {2} to FVBase</color>", LogColor, item.Key, item.Value));
						lst.Add(item.Key, item.Value.Str);
					}
					_versionManager.SetMultipleFilesVersions(lst);
				}
				else
				if (listType == ListType.Remove && _fileList[(int) ListType.Remove] != null)
				{
					var lst = new Dictionary<string, string>();
					foreach (var item in _fileList[(int) ListType.Remove])
					{
						// Only files the version manager knows are considered. A file is dropped
						// (null version) only if the remove version is at least the recorded one.
						// For example, recorded 1.2 with remove 1.3 drops the file, while recorded
						// 2.0 with remove 1.3 keeps it. new Version throws if either string is not
						// a valid version.
						if(!string.IsNullOrEmpty(_versionManager.GetFileVersion(item.Key)))
						{
							var currentVersion = new Version(_versionManager.GetFileVersion(item.Key));
							var removeVersion = new Version(item.Value.Str);
							if(removeVersion.CompareTo(currentVersion) >= 0)
							{
								lst.Add(item.Key, null);
								if (_enableLog)
									Debug.Log(string.Format("<color={0}>Remove {1} - {2} from FVBase</color>", LogColor, item.Key, item.Value));
							}
						}
					}
					_versionManager.SetMultipleFilesVersions(lst);
				}
			}

			// The result is stored and saved whatever its state, so an error also persists and
			// keeps the list pending.
			_processResults[(int) listType] = processResult;
			SaveList();
		}

		

		private bool CheckListNotEmpty(ListType listType)
		{
			return _fileList[(int) listType] != null && _fileList[(int) listType].Any();
		}

		private JSONObject ListToJson()
		{
			// Null results are written as NotProcessed, so the saved object always has all three
			// result entries.
			var jListObj = new JSONObject
			{
				{"ListId", ListId},
				{"IsMandatory", IsMandatory},
				{"PackId", PackId},
				{"Version", ContentVersion.ToString()},
				{"ProgressStep", ProgressStep },
				{"ZipLink", _zipLinkUrl},
				{"AddFileList", _fileList[0]},
				{"UnzipFileList", _fileList[2]},
				{"RemoveFileList", _fileList[1]},
				{"AddListProcessResult", _processResults[0] == null ? new ContentProcessResult(ProcessResultState.NotProcessed, string.Empty).ToJson() : _processResults[0].ToJson()},
				{"UnzipListProcessResult", _processResults[2] == null ? new ContentProcessResult(ProcessResultState.NotProcessed, string.Empty).ToJson() : _processResults[2].ToJson()},
				{"RemoveListProcessResult", _processResults[1] == null ? new ContentProcessResult(ProcessResultState.NotProcessed, string.Empty).ToJson() : _processResults[1].ToJson()},
				{"ZippedContent", ZippedContent}
			};

			if (_enableLog)
				Debug.Log(string.Format("<color={0}>List to JSON: {1}</color>", LogColor, jListObj));

			return jListObj;
		}

		

		private void JsonToList(JSONObject listObject)
		{
			if (_enableLog)
				Debug.Log(string.Format("<color={0}>JSON to List: {1}</color>", LogColor, listObject));
			ListId = (int) listObject.GetNumber("ListId");
			IsMandatory = listObject.GetBoolean("IsMandatory");
			PackId = (int)listObject.GetNumber("PackId");

			// Version and ZipLink are optional; without Version the content version stays 0.0.0.
			// The other scalar keys are read unconditionally.
			if(listObject.ContainsKey("Version"))
				ContentVersion = new Version(listObject.GetString("Version"));
			ProgressStep = (float) listObject.GetNumber("ProgressStep");
			if(listObject.ContainsKey("ZipLink"))
				_zipLinkUrl = listObject.GetString("ZipLink");
			_fileList[0] = listObject.GetObject("AddFileList");
			_fileList[2] = listObject.GetObject("UnzipFileList");
			_fileList[1] = listObject.GetObject("RemoveFileList");
			ZippedContent = listObject.GetBoolean("ZippedContent");

			// A missing result key leaves the NotProcessed default from the field initialiser in
			// place.
			if (listObject.ContainsKey("AddListProcessResult"))
				_processResults[0] = new ContentProcessResult(listObject.GetObject("AddListProcessResult"));
			if (listObject.ContainsKey("UnzipListProcessResult"))
				_processResults[2] = new ContentProcessResult(listObject.GetObject("UnzipListProcessResult"));
			if (listObject.ContainsKey("RemoveListProcessResult"))
				_processResults[1] = new ContentProcessResult(listObject.GetObject("RemoveListProcessResult"));
		}

		private float ProgressStep { set; get; }

		public IContentProcessResult ProcessResult
		{
			get
			{
				// Checks slots in index order 0, 1, 2 and returns the stored result of the first
				// pending one, which may be NotProcessed or Error. With none pending it reports
				// Ok.
				for (int i = 0; i < _fileList.Length; i++)
				{
					if (IsProcessingRequired((ListType) i))
					{
						return _processResults[i];
					}
				}
				return new ContentProcessResult(ProcessResultState.Ok, "ok");
			}
		}

		private bool ZippedContent { get; set; }
	}
}
