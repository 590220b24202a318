/*
 * Holds the logger's shared constants and works out, once per process, the folder where log files
 * are written. On iOS and Android that folder is the persistent data path plus "/Logs". On other
 * platforms it is the parent of the Unity data folder plus "/Logs".
 */
using System;
using UnityEngine;

namespace Melteria.Logger.Configuration.Model
{
    public static class LoggerSettings
    {

        public const string  DEFAULT_UNITY_GROUP = "UnityTag";
        public const string  DEFAULT_ALL = "AllLog";
        public const string UNITY_COMMON_GROUP = "AllTags";
        
        public const string LOGS_FOLDER = "/Logs";
        
        /// <summary>
        /// Cached folder path, empty until SaveFilePath is first read.
        /// </summary>
        private static string _saveFilePath;
        public static string SaveFilePath
        {
            get
            {
                if (string.IsNullOrEmpty(_saveFilePath))
                {
                    _saveFilePath = GetPathForSaveFile();
                }
                return _saveFilePath;
            }
        }

        private static string GetPathForSaveFile()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
            {
                return String.Format("{0}{1}", Application.persistentDataPath, LOGS_FOLDER);
            }
            var path = Application.dataPath;
            // Drops the last path segment, so "/Game/Game_Data" becomes "/Game" and the result is
            // "/Game/Logs".
            path = path.Substring(0, path.LastIndexOf('/'));
            return String.Format("{0}{1}", path, LOGS_FOLDER);
        }
    }
}
