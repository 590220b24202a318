/*
 * Keeps a JSON map from relative file names to MD5 hashes of their contents, loaded from and saved
 * to a single file on disk. Init loads the map; when the file is missing or fails to parse, it
 * starts from an empty map and an empty file. GetFileVersion reads a hash, and SetFileVersion
 * hashes a file, records it and rewrites the whole map. Saves are synchronous, and a save
 * requested while one is running is flagged and repeated once that one ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using CalveVel.Helpers.FileSystem.Model;
using Melteria.XsfClient.Extensions.JSONObject;

namespace CalveVel.Helpers.FileSystem
{
    public class FileVersionManager : IFileVersionManager
    {
        private string _versionBaseFilePath;
        private JSONObject _versionBaseJsonObject;
        /// <summary>
        /// Set once Init has finished; GetFileVersion and SaveVersionBase throw until then.
        /// </summary>
        private bool _versionBaseInited;
        /// <summary>
        /// _saveLock marks a save in progress and _saveScheduled marks a save requested during it;
        /// SaveBytesToFile clears both.
        /// </summary>
        private bool _saveScheduled;
        private bool _saveLock;

        public FileVersionManager()
        {
        }

        public void Init(string fileVersionPath)
        {
            _versionBaseFilePath = fileVersionPath;
            InitFileBase();
        }

        /// <summary>
        /// Returns the stored hash for the name, or null when the name was never recorded; the name
        /// must match the key exactly.
        /// </summary>
        public string GetFileVersion(string relativeFileName)
        {
            CheckFileVersionBase();

            if (!_versionBaseJsonObject.HasField(relativeFileName))
            {
                return null;
            }

            return _versionBaseJsonObject[relativeFileName].str;
        }

        public void SetFileVersion(string relativeFilePath, string absoluteFilePath)
        {
            // The file is opened read-only and hashed from its start; the stream is closed before
            // the map is saved.
            using (var fileStream = new FileStream(absoluteFilePath, FileMode.Open, FileAccess.Read))
            {
                string md5Hash = GetMd5Hash(fileStream);

                // A path already recorded gets its new hash in place, as GetFileVersion reads the
                // first entry of a name.
                if (_versionBaseJsonObject.HasField(relativeFilePath))
                {
                    _versionBaseJsonObject[relativeFilePath].str = md5Hash;
                }
                else
                {
                    _versionBaseJsonObject.AddField(relativeFilePath, md5Hash);
                }
            }
            // Every recorded hash triggers a full rewrite of the version base file.
            SaveVersionBase();
        }

        public void SetMultipleFilesVersions(Dictionary<string, string> keyValuePairs)
        {
        }

        private void SaveVersionBase()
        {
            CheckFileVersionBase();

            // Reached only by re-entry during a save; the flag makes SaveBytesToFile run one more
            // save in its finally block.
            if (_saveLock)
            {
                _saveScheduled = true;

                return;
            }
            _saveLock = true;

            // The JSON text is encoded as ASCII before it is written.
            SaveBytesToFile(Encoding.ASCII.GetBytes(_versionBaseJsonObject.ToString()));
        }

        private void InitFileBase()
        {
            bool needResetFileBase = false;

            // Any read or parse exception is logged and handled like a missing file, so a corrupt
            // base is replaced rather than failing Init.
            if (File.Exists(_versionBaseFilePath))
            {
                try
                {
                    using (StreamReader sr = new StreamReader(_versionBaseFilePath))
                    {
                        var contents = sr.ReadToEnd();
                        sr.Close();

                        _versionBaseJsonObject = new JSONObject(contents);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogErrorFormat("InitFileBase. {0} parse error: {1}", _versionBaseFilePath, ex.Message);
                    needResetFileBase = true;
                }
            }
            else
            {
                needResetFileBase = true;
            }

            if (needResetFileBase)
            {
                _versionBaseJsonObject = new JSONObject();
                // Writing zero bytes into an existing file empties it, since the stream is opened
                // with truncation.
                SaveBytesToFile(Encoding.ASCII.GetBytes(String.Empty));
            }

            _versionBaseInited = true;
        }

        /// <summary>
        /// Creates missing parent directories, writes the bytes, and logs any failure as a warning
        /// instead of throwing, so callers never see a save error.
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

                FileStream fileStream = null;

                try
                {
                    // An existing file is truncated on open, so a shorter write leaves no
                    // trailing bytes of the previous contents.
                    fileStream = !File.Exists(_versionBaseFilePath)
                        ? fileInfo.Create()
                        : fileInfo.Open(FileMode.Truncate, FileAccess.ReadWrite, FileShare.None);

                    if (fileStream.CanWrite)
                    {
                        fileStream.Write(data, 0, data.Length);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogWarningFormat("Unable to save file {0}: {1}", _versionBaseFilePath, ex.Message);
                }
                finally
                {
                    if (fileStream != null)
                    {
                        fileStream.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarningFormat("Unable to save file {0}: {1}", _versionBaseFilePath, ex.Message);
            }
            finally
            {
                // Runs on success and failure alike: it releases the lock and runs one pending
                // save if one was requested.
                _saveLock = false;

                if (_saveScheduled)
                {
                    _saveScheduled = false;
                    SaveVersionBase();
                }
            }
        }

        /// <summary>
        /// Returns the hash as lowercase hex with two characters per byte, so the 16 MD5 bytes give
        /// 32 characters; a byte of 10 becomes "0a". A null stream yields null.
        /// </summary>
        private string GetMd5Hash(FileStream fileStream)
        {

            MD5CryptoServiceProvider md5CrytoService = new MD5CryptoServiceProvider();
            Byte[] hashData;

            if (fileStream != null)
            {
                hashData = md5CrytoService.ComputeHash(fileStream);
            }
            else
            {
                return null;
            }

            var sBuilder = new StringBuilder();

            int hashDataLength = hashData.Length;
            for (int i = 0; i < hashDataLength; i++)
            {
                sBuilder.Append(hashData[i].ToString("x2"));
            }

            return sBuilder.ToString();
        }

        /// <summary>
        /// Guards reads and saves so that they fail with an exception when Init has not run.
        /// </summary>
        private void CheckFileVersionBase()
        {
            if (!_versionBaseInited)
            {
                throw new Exception("FileManager version base is not initialized");
            }
        }
    }
}
