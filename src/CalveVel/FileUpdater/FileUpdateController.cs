/*
 * Runs a background refresh of versioned files. Init stores the version manager and decides
 * whether a check is due. A due check asks FileUpdateStateManager which files need updating,
 * downloads them, and records the new versions once every download has reported back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Helpers.FileSystem.Model;

namespace CalveVel.FileUpdater
{
    public sealed class FileUpdateController : MonoBehaviour, IFileUpdateController
    {
        // Fields
        private IFileUpdateStateManager _stateManager;
        private IFileVersionManager _fileVersionManager;

        private Dictionary<string, string> _fileVersions;
        /// <summary>
        /// Number of download callbacks still expected. Versions are saved when it falls below 1.
        /// </summary>
        private int _filesCounter;

        // Methods
        public void Init(IFileVersionManager versionManager)
        {
            // The component survives scene loads, so downloads started here can still report back
            // after a scene change.
            DontDestroyOnLoad(this);
            _fileVersionManager = versionManager;
            SceduleInit();
        }

        private void OnStateManagerInitComplete()
        {
            var  files = _stateManager.GetFilesDict();
            // A null or empty file set ends the process here, and no versions are written.
            if (files != null && files.Count > 0)
            {
                var downloader = new FileUpdateDownloader();
                downloader.Init(this);

                _fileVersions = new Dictionary<string, string>();
                _filesCounter = files.Count;

                downloader.GetFiles(files, OnFileLoaded);
            }
        }

        private void OnFileLoaded(string fileName, string version)
        {
            if (!string.IsNullOrEmpty(version))
            {
                // A file whose callback reports an empty version still counts as finished but is
                // left out of the saved versions.
                _fileVersions.Add(fileName, version);
            }
            _filesCounter--;

            if (_filesCounter < 1)
            {
                // All collected versions are saved in one call, and only after the last expected
                // callback.
                _fileVersionManager.SetMultipleFilesVersions(_fileVersions);
            }
        }

        private void SceduleInit()
        {
            // The stored value is the whole number of hours since DateTime.MinValue, which fits in
            // an int.
            var nowTicks = (int) (DateTime.Now - DateTime.MinValue).TotalHours;
            if (!PlayerPrefs.HasKey(FileUpdateConsts.TIMER_KEY))
            {
                // On the first launch the current hour is only stored, and no check runs.
                PlayerPrefs.SetInt(FileUpdateConsts.TIMER_KEY, nowTicks);
                return;
            }

            var difference = nowTicks - PlayerPrefs.GetInt(FileUpdateConsts.TIMER_KEY);
            // Any non-negative difference starts a check, so every later launch checks unless the
            // stored hour is ahead of the clock. The stored hour is renewed before the check
            // starts.
            if (difference >= 0)
            {
                PlayerPrefs.SetInt(FileUpdateConsts.TIMER_KEY, nowTicks);
                _stateManager = new FileUpdateStateManager();
                _stateManager.Init(_fileVersionManager, OnStateManagerInitComplete);
            }
      
        }
    }
}
