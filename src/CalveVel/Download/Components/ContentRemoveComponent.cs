/*
 * Deletes the files and folders named in a change list's remove map from the documents folder,
 * then reports the outcome once through the callback given to Init. ProcessList runs the whole
 * pass synchronously, and the callback fires even when the list needs no removal. Folders are
 * deleted outright. Files are deleted only when the version manager reports a stored version older
 * than the list's, so SetVersionManager must be called before a list naming existing files is
 * processed.
 */
using System;
using Assets.Scripts.CalveVel.Download;
using Boomlagoon.JSON;
using UnityEngine;
using CalveVel.Download.Model;
using CalveVel.Download.Model.Components;
using CalveVel.Helpers.FileSystem.Model;
using CalveVel.Application;

namespace CalveVel.Download.Components
{
	internal sealed class ContentRemoveComponent : IContentRemoveComponent
	{
		#region members

		private Action<IContentChangeList, IContentProcessResult> _processListCallback;
		private IContentChangeList _currentList;
		/// <summary>
		/// Holds only the last error of a pass, because a later failure overwrites an earlier one
		/// and the loop keeps going. Null means every attempted deletion succeeded.
		/// </summary>
		private IContentProcessResult _removeResult;
		private IFileVersionManager _versionManager;

		private readonly bool _enableLog;
		private const string LogColor = "red";
		#endregion

		#region interface implementation

		public ContentRemoveComponent()
		{
		}

		public void Init(Action<IContentChangeList, IContentProcessResult> processListCallback)
		{
			_processListCallback = processListCallback;
		}

		public void ProcessList(IContentChangeList changeList)
		{
			if (_enableLog) {
				Debug.Log(string.Format("<color={0}>ContentRemoveComponent ProcessRemove({1});</color>", LogColor, changeList.ListId));
			}
			_currentList = changeList;
			// Cleared so an error from the previous list is not reported for this one.
			_removeResult = null;

			RemoveFile();
		}

		public void SetVersionManager(IFileVersionManager versionManager)
		{
			_versionManager = versionManager;
		}

		#endregion

		#region main methods

		private void RemoveFile()
		{
			if (_enableLog) {
				Debug.Log(string.Format("<color={0}>ContentUnpackComponent RemoveFile</color>", LogColor));
			}
			if (_currentList.IsProcessingRequired(ListType.Remove)) {
				// Iterates a parsed copy of the remove map, whose keys are relative paths and
				// whose values are version strings.
				var list2Remove = JSONObject.Parse(_currentList.GetList(ListType.Remove).ToString());
				foreach (var item in list2Remove) {
					if (!string.IsNullOrEmpty(item.Key))
					{
						string path = string.Format("{0}{1}", ApplicationInfo.PathForDocumentsFile(), item.Key);
						if (!IsInsideFolder(ApplicationInfo.PathForDocumentsFile(), path)) {
							continue;
						}
						// A key ending in '/' is treated as a folder and removed with its contents
						// without any version check. A missing folder falls through to the file
						// branch, where File.Exists is false, so nothing happens.
						if (path.EndsWith("/") && System.IO.Directory.Exists(path)) {
							try {
								System.IO.Directory.Delete(path, true);
							}
							catch (Exception exception)
							{
								_removeResult = new ContentProcessResult(ProcessResultState.Error, string.Format("Directory {0} remove exception {1}", item.Key, exception));
							}
						}
						else if (System.IO.File.Exists(path) && IsDeletionApplicable(item.Key, item.Value.Str))
						{
							try {
								System.IO.File.Delete(path);
							}
							catch (Exception exception)
							{
								_removeResult = new ContentProcessResult(ProcessResultState.Error, string.Format("File {0} remove exception {1}", item.Key, exception));
							}
						}
					}
				}
			}
			_processListCallback?.Invoke(_currentList, _removeResult ?? new ContentProcessResult(ProcessResultState.Ok, string.Empty));
		}

		/// <summary>
		/// Normalizes both paths and requires the target to start with the base plus a separator.
		/// For example, base /docs becomes /docs/, so /docs/a/../b passes as /docs/b, while
		/// /docs/../x (which resolves to /x) and /docsX/a fail.
		/// </summary>
		private static bool IsInsideFolder(string baseFolder, string path)
		{
			var root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
			if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString()))
			{
				root += System.IO.Path.DirectorySeparatorChar;
			}
			return System.IO.Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
		}

		/// <summary>
		/// A file is deleted only when its stored version is known and older. For example, stored
		/// "1.2.0" against a remove version of "1.3" gives true. A malformed or
		/// missing version string gives false.
		/// </summary>
		private bool IsDeletionApplicable(string path, string removeVersionString)
		{
			// Looked up by the relative key, not the full path. A null result means no stored
			// version, so the file is kept.
			var fileVersionString = _versionManager.GetFileVersion(path);
			if (fileVersionString != null)
			{
				try {
					var removeVersion = new System.Version(removeVersionString);
					var fileVersion = new System.Version(fileVersionString);
					return fileVersion.CompareTo(removeVersion) < 0;
				}
				catch (Exception)
				{
					return false;
				}
			}
			return false;
		}
		#endregion
	}
}
