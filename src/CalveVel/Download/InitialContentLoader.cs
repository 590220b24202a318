/*
 * Copies text files bundled as Resources assets into the documents folder, passing their bytes
 * through CryptoScript.Crypt before writing. Init copies UpdateData.json at once;
 * LoadInitialContent copies every file in a change list's Add set and reports one combined result
 * through a callback.
 */
using System;
using System.IO;
using BubbleBirds5.Encryption;
using UnityEngine;
using CalveVel.Application;
using CalveVel.Download.Model;
using CalveVel.Download.Model.Components;
using CalveVel.Helpers.FileSystem.Model;
using ListType = CalveVel.Download.Model.Components.ListType;
using ProcessResultState = Assets.Scripts.CalveVel.Download.ProcessResultState;

namespace CalveVel.Download
{
    public class InitialContentLoader
    {
        private string _pathToData;
        private IFileVersionManager _versionManager;
		private string _logColor = " #FFCC66";
		private bool _enableLog;

        public void Init(IFileVersionManager versionManager)
        {
            if (_enableLog)
                Debug.LogFormat("<color={0}>InitialContentLoader</color> init", _logColor);
            _versionManager = versionManager;
            _pathToData = ApplicationInfo.PathForDocumentsFile();
            CopyResourceData("UpdateData.json");
        }

        /// <summary>
        /// Once one copy fails, doneCopy stays false, and each failing name is appended to the
        /// description, e.g. "Ok; NOT SAVED: a/b.json". Any failure reports NoSpace with that text,
        /// otherwise Ok; a list with no Add work reports Ok without copying. The callback runs
        /// synchronously, with requestObject passed back.
        /// </summary>
        public void LoadInitialContent(CalveVel.Download.Model.Components.IContentChangeList list, Action<IContentProcessResult, object> loadedCallback, object requestObject = null)
        {
            bool doneCopy = true;
            var description = "Ok";
            if (list.IsProcessingRequired(ListType.Add))
            {
                var toAdd = list.GetList(ListType.Add, false);
                foreach (var pair in toAdd)
                {
                    var res = CopyResourceData(pair.Key);
                    doneCopy = !doneCopy ? false : res;
                    if (!res)
                        description = string.Format("{0}{1}NOT SAVED: {2}", description, !string.IsNullOrEmpty(description) ? "; " : string.Empty, pair.Key);
                }
            }
            if (loadedCallback != null)
            {
                if (_enableLog)
                    Debug.LogFormat("<color={0}>InitialContentLoader</color> callback {1}", _logColor, doneCopy);
                loadedCallback(!doneCopy
                                   ? new ContentProcessResult(ProcessResultState.NoSpace, description)
                                   : new ContentProcessResult(ProcessResultState.Ok, "Ok"), requestObject);
            }
        }
        #region Private Methods
        /// <summary>
        /// The resource name is the file name without its folders, cut at its first dot and placed
        /// under JSON/. For example, "levels/pack1.json" loads "JSON/pack1" and is written to the
        /// documents path with "levels/pack1.json" appended directly.
        /// </summary>
        private bool CopyResourceData(string fileName)
        {
            var relativeName = fileName.IndexOf("/", StringComparison.Ordinal) == -1 ? fileName : fileName.Substring(fileName.LastIndexOf("/", StringComparison.Ordinal) + 1);
            relativeName = relativeName.IndexOf(".", StringComparison.Ordinal) == -1 ? relativeName : relativeName.Substring(0, relativeName.IndexOf(".", StringComparison.Ordinal));
            relativeName = string.Format("JSON/{0}", relativeName);
            var filePath = string.Format("{0}{1}", _pathToData, fileName);
            var fileInf = new FileInfo(filePath);
            if (fileInf.Directory != null && !fileInf.Directory.Exists)
            {
                Directory.CreateDirectory(fileInf.Directory.FullName);
            }
            // If the resource is missing, asset is null and the copy returns false, keeping any
            // existing file.
            var asset = (TextAsset)Resources.Load(relativeName, typeof(TextAsset));
            if (asset == null)
                return false;
            // Any old file is deleted before writing, and the return value is whether a file
            // exists at the path afterwards.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            var data = CryptoScript.Crypt(asset.bytes);
            File.WriteAllBytes(filePath, data);
            if (_enableLog)
                Debug.LogFormat("<color={0}>InitialContentLoader</color> copy {1} res = {2}", _logColor, filePath, File.Exists(filePath)); 
            return File.Exists(filePath);
        }
        #endregion
    }
}
