/*
 * Keeps a map from relative file names to version strings in one JSON object, loaded from a file
 * at Init and written back whole after each change. Init must run first, or reads and single
 * updates throw. A null version deletes an entry. Saves requested while another save is running
 * are folded into one follow-up write of the current map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Boomlagoon.JSON;
using UnityEngine;
using CalveVel.Helpers.FileSystem.Model;

namespace CalveVel.Download
{
    public class ContentVersionManager : IFileVersionManager
    {
        private string _versionBaseFilePath;
        private JSONObject _versionBaseJsonObject;
        private bool _versionBaseInited;
        private bool _saveLock;
        private bool _saveScheduled;

        public void Init(string fileVersionPath)
        {
            _versionBaseFilePath = fileVersionPath;
            InitFileBase();
        }

        /// <summary>
        /// Returns null for a file that has no recorded version.
        /// </summary>
        public string GetFileVersion(string relativeFileName)
        {
            CheckFileVersionBase();
            return !_versionBaseJsonObject.ContainsKey(relativeFileName) ? null : _versionBaseJsonObject.GetString(relativeFileName);
        }

        public void SetFileVersion(string relativeFileName, string fileVersion)
        {
            CheckFileVersionBase();
            SetOrUpdateFileData(relativeFileName, fileVersion);
            SaveVersionBase();
        }

        /// <summary>
        /// All entries are applied before a single save, so a batch costs one file write instead of
        /// one per file.
        /// </summary>
        public void SetMultipleFilesVersions(Dictionary<string, string> keyValuePairs)
        {
            foreach (var keyValuePair in keyValuePairs)
            {
                SetOrUpdateFileData(keyValuePair.Key, keyValuePair.Value);
            }
            SaveVersionBase();
        }

        #region Private Methods
        /// <summary>
        /// A missing file, or one that fails to read or parse, leaves an empty map and an empty
        /// file on disk. A parse that returns null without throwing also gives an empty map but
        /// leaves the file untouched.
        /// </summary>
        private void InitFileBase()
        {
            var needToCreate = false;
            if (File.Exists(_versionBaseFilePath))
            {
                try
                {
                    using (var reader = new StreamReader(_versionBaseFilePath))
                    {
                        var data = reader.ReadToEnd();
                        reader.Close();
                        _versionBaseJsonObject = JSONObject.Parse(data);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogErrorFormat("InitFileBase. {0} parse error: {1}", _versionBaseFilePath, ex.Message);
                    needToCreate = true;
                }
            }
            else
            {
                needToCreate = true;
            }
            if (needToCreate || _versionBaseJsonObject == null)
                _versionBaseJsonObject = new JSONObject();
            if (needToCreate)
            {
                SaveBytesToFile(Encoding.ASCII.GetBytes(string.Empty));
            }
            _versionBaseInited = true;
        }

        private void CheckFileVersionBase()
        {
            if (!_versionBaseInited)
                throw new Exception("FileManager version base is not initialized");
        }

        /// <summary>
        /// Rules per key: a new name with a null version is ignored, a new name with a version is
        /// added, an equal version changes nothing, a different version replaces the old one, and
        /// null removes the entry.
        /// </summary>
        private void SetOrUpdateFileData(string relativeFileName, string fileVersion)
        {
            if (!_versionBaseJsonObject.ContainsKey(relativeFileName))
            {
                if (fileVersion != null)
                {
                    _versionBaseJsonObject.Add(relativeFileName, fileVersion);
                }
            }
            else if (_versionBaseJsonObject.GetString(relativeFileName) != fileVersion)
            {
                if (fileVersion != null)
                {
                    _versionBaseJsonObject[relativeFileName] = fileVersion;
                }
                else
                {
                    _versionBaseJsonObject.Remove(relativeFileName);
                }

            }
        }

        private void SaveVersionBase()
        {
            CheckFileVersionBase();
            // A save requested while another is in progress only raises the flag;
            // SaveBytesToFile's finally block then runs one more save with the latest map.
            if (_saveLock)
            {
                _saveScheduled = true;
                return;
            }

            _saveLock = true;
            SaveBytesToFile(Encoding.ASCII.GetBytes(_versionBaseJsonObject.ToString()));
        }

        /// <summary>
        /// Creates the parent directory if needed, truncates an existing file or creates a new one,
        /// and logs failures as warnings instead of throwing.
        /// </summary>
        private void SaveBytesToFile(byte[] data)
        {
            try
            {
                var fileInfo = new FileInfo(_versionBaseFilePath);
                if (fileInfo.Directory != null && !fileInfo.Directory.Exists)
                {
                    Directory.CreateDirectory(fileInfo.Directory.FullName);
                }
                FileStream stream = null;
                try
                {
                    stream = File.Exists(_versionBaseFilePath)
                               ? fileInfo.Open(FileMode.Truncate, FileAccess.ReadWrite, FileShare.None)
                               : fileInfo.Create();
                    if (stream.CanWrite)
                    {
                        stream.Write(data, 0, data.Length);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogWarningFormat("Unable to save file {0}: {1}", _versionBaseFilePath, ex.Message);
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarningFormat("Unable to save file {0}: {1}", _versionBaseFilePath, ex.Message);
            }
            finally
            {
                // The lock is released even when writing fails, so later saves are not blocked.
                _saveLock = false;
                if (_saveScheduled)
                {
                    _saveScheduled = false;
                    SaveVersionBase();
                }
            }
        }
        #endregion
    }
}
