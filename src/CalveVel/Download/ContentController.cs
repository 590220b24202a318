/*
 * Keeps the downloaded content packs in step with the build's bundle version. Initialize restores
 * the stored content version from prefs. If it differs from the build version, it asks the list
 * manager for one change list per pack. PreProcessFileLists receives these lists, loads pack 0
 * first when it is not ready, and then answers the init callback. Callers then demand packs
 * through ForseGetContent, and the process manager reports each finished list back through
 * LocationFilesProcessed. Once every pack is Ok, old content folders and the Unity cache are
 * cleared, the new version is saved and the handlers are dropped.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.CalveVel.Download;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using CalveVel.Application;
using CalveVel.Controller;
using CalveVel.Download.Components;
using CalveVel.Download.Model;
using CalveVel.Download.Model.Components;
using CalveVel.Helpers.FileSystem.Model;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;

namespace CalveVel.Download
{
	/// <summary>
	/// Passed as `this` to both managers; the list manager takes it as a MonoBehaviour and starts
	/// its network coroutine on it.
	/// </summary>
	public class ContentController : PermanentSingleton<ContentController>
	{
		/// <summary>
		/// Raised with a pack's list id and result after each processed list, and once more with id
		/// -1 and Ok when all packs are done, after which RemoveHandlers sets it to null.
		/// </summary>
		public Action<int, IContentProcessResult> ContentListProcessed { get; set; }

		private InitialContentLoader _initialContentLoader;
		private IContentListManager _listManager;
		private IContentProcessManager _contentProcessManager;
		/// <summary>
		/// Only one forced request is pending at a time: each ForseGetContent call overwrites this
		/// callback, _enterData and _forsedPackId, and the matching list clears them.
		/// </summary>
		private Action<IContentProcessResult, object> _forsedContentListProcessed;
		private Action<IContentProcessResult, object> _startPackProcessed;
		private object _enterData;
		private string _currentVersion;
		private IContentChangeList[] _changeList;
		private Action<bool> _storedInitCallback;
		private bool _initComplete;
		/// <summary>
		/// -1 means no forced pack is pending.
		/// </summary>
		private int _forsedPackId = -1;

#pragma warning disable
		/// <summary>
		/// Never assigned, so it keeps the default false and every logging branch in the class is
		/// skipped.
		/// </summary>
		private readonly bool _enableLog;
		private string _logColor = "white";
#pragma warning restore

		public void Initialize(Action<bool> initCallback)
		{
			ContentVersionManager versionManager = new ContentVersionManager();
			// The two parts are joined with no separator, so ContentVersionBasePath must carry its
			// own.
			versionManager.Init(string.Format("{0}{1}", ApplicationInfo.PathForDocumentsFile(), ContentConsts.ContentVersionBasePath));

			_contentProcessManager = new ContentProcessManager();
			_contentProcessManager.Init(LocationFilesProcessed, this, versionManager);

			// Must run before the comparison below, which reads _currentVersion.
			SetVersion();

			if (_enableLog)
			{
				Debug.Log(string.Format("<color={0}>ContentController</color> init, _currentVersion = {1}, actual = {2}", _logColor, _currentVersion, BuildDataSettings.Get.ActualVersionBundle));
			}

			// This is a plain string comparison, not a Version comparison, so any textual
			// difference starts a list fetch.
			if (_currentVersion != BuildDataSettings.Get.ActualVersionBundle)
			{
				_initialContentLoader = new InitialContentLoader();
				_initialContentLoader.Init(versionManager);

				// List fetching ends in a callback, so the init callback is kept for
				// PreProcessFileLists or InitContentLoaded to call.
				_storedInitCallback = initCallback;
				_listManager = new ContentListManager();
				_listManager.Init(versionManager, this);
				_listManager.GetFileLists(_currentVersion, PreProcessFileLists);
			}
			else
			{
				_initComplete = true;
				// _changeList stays null on this path, so CheckContent returns false and
				// ForseGetContent reports Ok at once for every pack.
				initCallback(_initComplete);
			}
		}

		/// <summary>
		/// Returns true only when the pack's list exists and its result is Ok; packId indexes
		/// _changeList directly, so it must lie within the array.
		/// </summary>
		public bool CheckContent(int packId)
		{
			if (_enableLog)
			{
				Debug.LogFormat("<color={0}>ContentController</color> CheckContent {1}: {2}", _logColor, packId, _changeList[packId].ProcessResult.State);
			}
			return _changeList != null && _changeList[packId] != null && _changeList[packId].ProcessResult.State == ProcessResultState.Ok;
		}

		public void ForseGetContent(int locationId, Action<IContentProcessResult, object> loadedCallback, object data = null)
		{
			CheckInit();

			if (!CheckContent(locationId))
			{
				if (_enableLog)
				{
					int packsCount = _changeList == null ? -1 : _changeList.Length;
					Debug.LogFormat("<color={0}>ContentController</color> ForseGetContent {1} listCount: {2}", _logColor, locationId, packsCount);
				}

				if (_changeList != null && _changeList[locationId] != null)
				{
					if (_enableLog)
					{
						Debug.LogFormat("<color={0}>ContentController</color> ForseGetContent process manager - ForseProcessList", _logColor);
					}

					LoadingController.Instance.Show("ContentController", "ForseGetContent", true);

					if (!_changeList[locationId].IsMandatory)
					{
						_changeList[locationId].SetMandatoryFlag();
					}

					// Stores the list's own ListId, because LocationFilesProcessed matches
					// finished lists by ListId, not by location index.
					_forsedPackId = _changeList[locationId].ListId;
					_forsedContentListProcessed = loadedCallback;
					_enterData = data;
					_contentProcessManager.ForseProcessList(_changeList[locationId]);
					// Returns so the callback is not called now; LocationFilesProcessed calls it
					// when this list finishes.
					return;
				}
				else if (_enableLog)
				{
					Debug.LogFormat("<color={0}>ContentController</color> ForseGetContent complete! ContentPack_{1} - ver: {2}", _logColor, locationId, BuildDataSettings.Get.ActualVersionBundle);
				}
			}

			// Reached when the pack is already Ok or has no list at all; both cases report Ok.
			if (loadedCallback != null)
			{
				loadedCallback(new ContentProcessResult(ProcessResultState.Ok), data);
			}
		}

		public void ForseReGetContent(string bundleId, Action<IContentProcessResult, object> loadedCallback, object data = null)
		{
			CheckInit();

			if (_enableLog)
			{
				Debug.LogFormat("<color={0}>ContentController</color> ForseReGetContent {1}", _logColor, bundleId);
			}

			// If no pack lists bundleId, packId stays -1 and the callback gets an error result at
			// once, as no pack can bring the bundle.
			int packId = -1;
			// The first pack whose start files contain the bundle wins; for example, a bundle
			// listed in packs 2 and 5 loads pack 2.
			for (int i = 0; i < ContentConsts.PacksCount; i++)
			{
				string[] uploadItems = ContentConsts.StartUploadFiles[i];
				if (uploadItems.Contains(bundleId))
				{
					packId = i;
					break;
				}
			}

			if (packId < 0)
			{
				if (loadedCallback != null)
				{
					loadedCallback(new ContentProcessResult(ProcessResultState.Error, string.Format("No content pack lists {0}", bundleId)), data);
				}
				return;
			}

			ForseGetContent(packId, loadedCallback, data);
		}
		
		/// <summary>
		/// Fills the version only once; on first launch the default is also written to prefs, so
		/// later launches restore it.
		/// </summary>
		private void SetVersion()
		{
			if(String.IsNullOrEmpty(_currentVersion))
			{
				if (ObscuredPrefs.HasKey("CurrContentVersion"))
				{
					_currentVersion = ObscuredPrefs.GetString("CurrContentVersion");
					if (_enableLog)
					{
						Debug.Log(string.Format("<color={0}>ContentController</color> SetVersion = {1} - restore from prefs", _logColor, _currentVersion));
					}
				}
				else
				{
					_currentVersion = ContentConsts.DefaultContentVersion;
					ObscuredPrefs.SetString("CurrContentVersion", _currentVersion);
					if (_enableLog)
					{
						Debug.Log(string.Format("<color={0}>ContentController</color> SetVersion = {1} - set default", _logColor, _currentVersion));
					}
				}
			}
		}

		private void PreProcessFileLists(IContentChangeList[] changeList)
		{
			if (_enableLog)
			{
				Debug.Log(string.Format("<color={0}>ContentController</color> PreProcessFileLists", _logColor));
			}
			// A null list means fetching failed. Init still counts as incomplete and the callback
			// below reports false.
			if (changeList != null)
			{
				_initComplete = true;
				_changeList = changeList;
			}
			// If pack 0 is not Ok, the initial loader fetches it before init is reported.
			// Otherwise the stored callback runs now, and it gets false when no lists arrived.
			if (_changeList != null && _changeList[0] != null && _changeList[0].ProcessResult.State != ProcessResultState.Ok)
			{
				_initialContentLoader.LoadInitialContent(_changeList[0], InitContentLoaded);
			}
			else if (_storedInitCallback != null)
			{
				_storedInitCallback(_initComplete);
			}
		}

		/// <summary>
		/// The initial loader's single result is recorded for pack 0's Add, Unpack and Remove lists
		/// alike.
		/// </summary>
		private void InitContentLoaded(IContentProcessResult contentProcessResult, object reqObject)
		{
			_changeList[0].ListProcessed(ListType.Add, contentProcessResult);
			_changeList[0].ListProcessed(ListType.Unpack, contentProcessResult);
			_changeList[0].ListProcessed(ListType.Remove, contentProcessResult);

			if (_storedInitCallback != null)
			{
				_storedInitCallback(contentProcessResult.State == ProcessResultState.Ok);
			}
		}

		/// <summary>
		/// Counts Ok packs with index below packsCount and returns true once the count reaches
		/// packsCount; for example, packsCount 1 is true exactly when pack 0 is Ok. It reads every
		/// entry up to PacksCount, so all lists must exist.
		/// </summary>
		private bool CheckPacksLoaded(int packsCount)
		{
			int processedItems = 0;
			
			for (int i = 0; i < ContentConsts.PacksCount; i++)
			{
				if (_changeList[i].ProcessResult.State == ProcessResultState.Ok && i < packsCount)
				{
					processedItems++;
					if (processedItems == packsCount)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Called by the process manager for each finished list, in this order: the forced
		/// callback, then the general event, then the all-packs check, then the start-pack check.
		/// </summary>
		private void LocationFilesProcessed(IContentChangeList list)
		{
			if (_enableLog)
			{
				string listInfo = list == null ? "null" : string.Format("list.ListId {0}, list.Processed = {1}", list.ListId, list.ProcessResult.State);
				Debug.Log(string.Format("<color={0}>ContentController</color> LocationFilesProcessed({1})", _logColor, listInfo));
			}
			if (list != null)
			{
				if (_forsedPackId == list.ListId)
				{
					// Reset before the callback runs, so a callback that starts a new forced load
					// is not cleared by this one.
					_forsedPackId = -1;

					if(_forsedContentListProcessed != null) 
					{
						_forsedContentListProcessed(list.ProcessResult, _enterData);
						_forsedContentListProcessed = null;
						_enterData = null;
					}

					// Closes the loading screen shown by ForseGetContent.
					LoadingController.Instance.Hide("ContentController", "LocationFilesProcessed");
				}
				if(ContentListProcessed != null)
				{
					ContentListProcessed(list.ListId, list.ProcessResult);
				}
			}
			// Checked after every report, including a null list.
			if (CheckPacksLoaded(ContentConsts.PacksCount))
			{
				AllContentUploaded();
			}

			if(_startPackProcessed != null)
			{
				// A failure of pack 0 (ListId below 1) is passed on at once; otherwise the
				// callback waits until pack 0 is Ok.
				if (list != null && list.ListId < 1 && list.ProcessResult.State != ProcessResultState.Ok)
				{
					_startPackProcessed(list.ProcessResult, null);
					_startPackProcessed = null;
				}
				else if(CheckPacksLoaded(1))
				{
					_startPackProcessed(new ContentProcessResult(ProcessResultState.Ok), null);
					_startPackProcessed = null;
				}
			}
		}

		/// <summary>
		/// Runs when all packs are Ok: deletes the main content folder and the "Android" folder
		/// under the documents path, then stores the build version and clears Unity's cache.
		/// </summary>
		private void AllContentUploaded()
		{
			if (_enableLog)
			{
				Debug.Log(string.Format("<color={0}>ContentController</color> AllContentUploaded", _logColor));
			}

			String dataDirPath =
				String.Format("{0}{1}",
							  ApplicationInfo.PathForDocumentsFile(),
							  ContentConsts.MainContentFolder);
			if (Directory.Exists(dataDirPath))
			{
				Directory.Delete(dataDirPath, true);
			}

			dataDirPath = null;
			dataDirPath = String.Format("{0}{1}",
										ApplicationInfo.PathForDocumentsFile(),
										"Android");
			if (!String.IsNullOrEmpty(dataDirPath)  &&  Directory.Exists(dataDirPath))
			{
				Directory.Delete(dataDirPath, true);
			}

			// With this saved, the next Initialize finds equal versions and skips list fetching.
			ObscuredPrefs.SetString("CurrContentVersion", BuildDataSettings.Get.ActualVersionBundle);
			Caching.ClearCache();

			if (ContentListProcessed != null)
			{
				ContentListProcessed(-1, new ContentProcessResult(ProcessResultState.Ok));
			}
			// After this the event is null, so anyone who wants later reports must subscribe
			// again.
			RemoveHandlers();
		}

		private void RemoveHandlers()
		{
			_contentProcessManager.RemoveHandlers();
			ContentListProcessed = null;
		}

		/// <summary>
		/// Also throws when list creation failed, since PreProcessFileLists sets _initComplete only
		/// for a non-null array.
		/// </summary>
		private void CheckInit()
		{
			if(!_initComplete)
				throw new Exception("ContentController not initialized");
		}
	}
}
