using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Assets.Scripts.CalveVel.Download;
using Boomlagoon.JSON;
using BubbleBirds5.GlobalEvents;
using ICSharpCode.SharpZipLib.Zip;
using SimpleDiskUtils;
using UnityEngine;
using CalveVel.Application;
using CalveVel.Controller;
using CalveVel.Download.Model;
using CalveVel.Download.Model.Components;
using CalveVel.Helpers.Singleton;

namespace CalveVel.Download.Components
{
	/// <summary>
	/// Queues change lists and unpacks their archives one by one in a coroutine, and only while the
	/// loading screen is shown.
	/// </summary>
	internal sealed class ContentUnpackComponent : IContentUnpackComponent
	{
		#region members

		private readonly List<IContentChangeList> _itemsList = new List<IContentChangeList>();
		private Action<IContentChangeList, IContentProcessResult> _processListCallback;
		private JSONObject _currentObject;
		private KeyValuePair<string, JSONValue> _currentItem;
		private bool _isBusy;
		private IContentProcessResult _unpackResult;

		private MonoBehaviour _parentReference;

		private readonly bool _enableLog;
		private const string LogColor = "#7AB7FFFF";
		#endregion

		#region interface implementation

		public ContentUnpackComponent()
		{
		}

		private bool IsBusy
		{
			get { return _isBusy; }
			set
			{
				if (_enableLog)
				{
					Debug.Log(string.Format("<color={0}>>>>> IsBusy: {1} <<<<</color>", LogColor, value));
				}
				_isBusy = value;
			}
		}

		public void Init(Action<IContentChangeList, IContentProcessResult> processListCallback)
		{
			_processListCallback = processListCallback;
		}

		public void SetParentReference(MonoBehaviour parentReference)
		{
			_parentReference = parentReference;
		}

		public void ProcessList(IContentChangeList list)
		{
			if (_enableLog) {
				Debug.Log(string.Format("<color={0}>ContentUnpackComponent ProcessUnpack({1}) _isBusy: {2}</color>", LogColor, list.ListId, IsBusy));
			}
			// The listener lets queued lists start once the loading screen appears. It is removed
			// when the queue empties while loading is still shown.
			GEvents.AddListener<GE_Common.ChangeShowLoading>(TryUnpack);
			// A list that is already queued is not added a second time.
			if (!_itemsList.Contains(list)) {
				_itemsList.Add(list);
			}
			// If a coroutine is already running, it picks up the newly queued list from the shared
			// queue.
			if (IsBusy) {
				return;
			}
			var data = new GE_Common.ChangeShowLoading
			{
				isShow = LoadingController.Instance.Showed
			};
			TryUnpack(data);
		}
		#endregion

		#region main methods

		void TryUnpack(GE_Common.ChangeShowLoading data)
		{
			if (_enableLog) {
				Debug.Log(string.Format("<color={0}>ContentUnpackComponent TryUnpack. LoadingController.Instance.Showed = {1}, _isBusy = {2}, _itemsList.Count = {3}</color>", LogColor, data.isShow, IsBusy, _itemsList == null ? 0 : _itemsList.Count));
			}
			if (data.isShow && !IsBusy && _itemsList != null && _itemsList.Count > 0) {
				_unpackResult = null;
				// The flag is set before the coroutine starts, so another ChangeShowLoading event
				// cannot start a second run.
				IsBusy = true;
				_parentReference.StartCoroutine(InitUnpack());
			}
		}

		private IEnumerator InitUnpack()
		{
			if (_enableLog) {
				Debug.Log(string.Format("<color={0}>ContentUnpackComponent + InitUnpack</color>", LogColor));
			}
			// Waits one frame so the loading screen is drawn before the blocking extraction work.
			yield return new WaitForEndOfFrame();
			// The loop stops as soon as the loading screen hides. Any remaining lists stay queued
			// until the next ChangeShowLoading with isShow true.
			while (_itemsList != null && _itemsList.Count > 0 && LoadingController.Instance.Showed) {
				var currentList = _itemsList[0];
				_unpackResult = null;
				_currentObject = currentList.GetList(ListType.Unpack);
				// Iterates over a copy, because InvokeCalback removes finished archives from
				// _currentObject during the loop.
				var bufferList = JSONObject.Parse(_currentObject.ToString());
				foreach (var item in bufferList) {
					_currentItem = item;

					try {
						UnPack();
					}
					catch (Exception exception) {
						_unpackResult = new ContentProcessResult(ProcessResultState.Error, string.Format("File {0} unpack cought exception = {1}", _currentItem.Key, exception));
						Debug.LogException(exception);
						InvokeCalback(false);
					}
					// UnPack clears IsBusy on every path before it returns.
					while (IsBusy) {
						yield return null;
					}
					// The run is still in progress, so the flag is set again until the loop ends.
					IsBusy = true;

				}

				_itemsList.RemoveAt(0);
				if (_itemsList == null || _itemsList.Count <= 0)
				{
					if(LoadingController.Instance.Showed)
						RemoveHandlers();
				}

				yield return new WaitForEndOfFrame();
				if (_enableLog) {
					Debug.Log($"<color={LogColor}>ContentUnpackComponent >>>> UnpackCallback</color>");
				}
				// One callback per list. _unpackResult holds the last failure from any archive in
				// that list, or is null when all succeeded.
				_processListCallback?.Invoke(currentList, _unpackResult ?? new ContentProcessResult(ProcessResultState.Ok, string.Empty));
			}
			IsBusy = false;
			if (_enableLog) {
				Debug.Log(string.Format("<color={0}>ContentUnpackComponent - Unpack Complete!</color>",LogColor));
			}
		}

		private void UnPack()
		{
			if (_enableLog) {
				Debug.Log(string.Format("<color={0}>ContentUnpackComponent UnPack</color>", LogColor));
			}
			if (!File.Exists(_currentItem.Key)) {
				_unpackResult = new ContentProcessResult(ProcessResultState.Error, string.Format("File {0} doesnt exist", _currentItem.Key));
				InvokeCalback(false);
				return;
			}
			ZipFile zf;
			// Requires 1.5 times the archive size plus 1 MB. For example, a 10 MiB archive needs
			// 10 * 1.5 + 1 = 16 MB.
			var neededSpaceInMb = (int) new FileInfo(_currentItem.Key).Length * 1.5f / 1048576f + 1f;
			var availableSpaceInMb = DiskUtils.CheckAvailableSpace(_currentItem.Key);
			if (availableSpaceInMb < neededSpaceInMb) {
				_unpackResult = new ContentProcessResult(ProcessResultState.NoSpace, ((int)neededSpaceInMb).ToString());
				InvokeCalback(false);
				return;
			}
			try {
				// Opening the archive as a ZipFile only checks that it is readable. It is closed
				// at once and then read as a stream.
				zf = new ZipFile(_currentItem.Key);
			}
			catch (Exception exception) {
				_unpackResult = new ContentProcessResult(ProcessResultState.Error, string.Format("File {0} unpack cought exception = {1}", _currentItem.Key, exception));
				Debug.LogException(exception);
				InvokeCalback(false);
				return;
			}
			zf.Close();
			using (FileStream fs = File.OpenRead(_currentItem.Key)) {
				using (ZipInputStream zipInputFileStream = new ZipInputStream(fs)) {
					ZipEntry itemEntry;
					var levelsContentFolder = string.Empty;
#if UNITY_IOS
					levelsContentFolder = "Ios/";
#else
					levelsContentFolder = "Android/";
#endif
					while ((itemEntry = zipInputFileStream.GetNextEntry()) != null)
					{
						//patch to fix zip path structure
						var patchItem = itemEntry.Name.Substring(itemEntry.Name.IndexOf('/',itemEntry.Name.IndexOf('/')+1)+1);
						if (patchItem.StartsWith(levelsContentFolder))
						{
							patchItem = patchItem.Substring(levelsContentFolder.Length);
						}
						// Entries that would land outside the documents folder are skipped.
						if (!IsInsideFolder(ApplicationInfo.PathForDocumentsFile(), Path.Combine(ApplicationInfo.PathForDocumentsFile(), patchItem)))
						{
							continue;
						}
						string dirName = Path.GetDirectoryName(patchItem);
						string fileName = Path.GetFileName(patchItem);

						// create directory
						if (!string.IsNullOrEmpty(dirName))
						{
							Directory.CreateDirectory(Path.Combine(ApplicationInfo.PathForDocumentsFile(), dirName));
						}

						// Folder entries have an empty file name, so they only create directories.
						if (fileName != string.Empty)
						{
							using (FileStream streamWriter = File.Create(Path.Combine(ApplicationInfo.PathForDocumentsFile(), patchItem)))
							{
								byte[] data = new byte[2048];
								while (true)
								{
									int size = zipInputFileStream.Read(data, 0, data.Length);
									if (size > 0)
									{
										streamWriter.Write(data, 0, size);
									}
									else
									{
										break;
									}

								}
								streamWriter.Close();
								if (File.Exists(Path.Combine(ApplicationInfo.PathForDocumentsFile(), patchItem)))
								{
									using (FileStream fsa = File.OpenRead(Path.Combine(ApplicationInfo.PathForDocumentsFile(), patchItem)))
									{
										// The lowercase hex MD5 of the written file is stored in
										// FileVersionBase.json as that file's version.
										MD5 md5 = new MD5CryptoServiceProvider();
										byte[] fileMD5 = md5.ComputeHash(fsa);
										StringBuilder sb = new StringBuilder();
										for (int i = 0, l = fileMD5.Length; i < l; i++)
										{
											sb.Append(fileMD5[i].ToString("x2"));
										}
										try {
											WriteFileVersion(Path.Combine(ApplicationInfo.PathForDocumentsFile(), "FileVersionBase.json"), patchItem, sb.ToString());
										}
										catch (Exception exception) {
											_unpackResult = new ContentProcessResult(ProcessResultState.SaveError, exception.Message);
											InvokeCalback(false);
											return;
										}
									}
								}
								else
								{
									_unpackResult = new ContentProcessResult(ProcessResultState.SaveError, "File not saved");
									InvokeCalback(false);
									return;
								}
							}
						}
					}

					// The archive is deleted only after every entry has been extracted. On an
					// early return it stays on disk.
					File.Delete(_currentItem.Key);
					InvokeCalback(true);
				}
			}
		}

		private static bool IsInsideFolder(string baseFolder, string path)
		{
			var root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
			if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
			{
				root += Path.DirectorySeparatorChar;
			}
			return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
		}

		/// <summary>
		/// Rewrites the whole version file once per extracted entry. An unreadable file is replaced
		/// by a new object, so its earlier entries are lost.
		/// </summary>
		private void WriteFileVersion(string versionFilePath, string fileName, string version) {
			if (_enableLog) {
				Debug.Log(string.Format("<color={0}>ContentUnpackComponent WriteFileVersion({1}, {2}, {3});</color>", LogColor, versionFilePath, fileName, version));
			}
			JSONObject jsonData = null;
			if (File.Exists(versionFilePath)) {
				using (StreamReader sr = new StreamReader(versionFilePath))
				{

					try
					{
						jsonData = JSONObject.Parse(sr.ReadToEnd());
					}
					catch (Exception)
					{
						jsonData = new JSONObject();
					}
				}
			}

			if (jsonData == null)
			{
				jsonData = new JSONObject();
			}
			if (jsonData.ContainsKey(fileName))
			{
				jsonData[fileName] = version;
			}
			else
			{
				jsonData.Add(fileName, version);
			}

			File.WriteAllText(versionFilePath, jsonData.ToString());
		}

		private void InvokeCalback(bool result) {
			if (_enableLog) {
				Debug.Log(string.Format("<color={0}>ContentUnpackComponent InvokeCalback({1}) - inner</color>", LogColor, result));
			}
			if (result) {
				// Only successful archives are removed from the list's unpack map. Failed ones
				// remain in it.
				_currentObject.Remove(_currentItem.Key);
			}
			IsBusy = false;
		}

		private void RemoveHandlers() {
			if (_enableLog) {
				Debug.Log(string.Format("<color={0}>ContentUnpackComponent RemoveHandlers</color>", LogColor));
			}
			GEvents.RemoveListener<GE_Common.ChangeShowLoading>(TryUnpack);
		}
		#endregion
	}
}
