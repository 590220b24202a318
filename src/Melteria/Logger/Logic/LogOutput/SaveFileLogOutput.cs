/*
 * Writes accepted entries to per-group text files inside one folder per session, named
 * Log_<session>_<start time> under logFilePath. Entries are buffered in one LogFileItem per group,
 * and all groups are flushed together when the optimizer flags an entry or raises OnNeedSaveLog.
 * Call SetLogStringFabric before the first log so new items get a formatter, and
 * SetLogSaveOptimizer before OutputLog, which dereferences it. SetMaxCountLogSession also deletes
 * folders of older sessions.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Melteria.Logger.Logic.LogOutput
{
    using UnityEngine;
    using Melteria.Logger.Model;

    public class SaveFileLogOutput : LogOutputBase
    {

        /// <summary>
        /// The start-time part of the session folder name uses this format.
        /// </summary>
        private const string DATE_FORMAT = "dd.MM.yy_HH.mm.ss";
        private const string FOLDER_NAME = "Log";

        private ILogStringFabric _logMsgFabric;
        private ILogSaveOptimizer _logOptimizer;

        private bool _isActive;
        private int _currentSession;

        /// <summary>
        /// How many of the most recent session folders to keep, counting the current one.
        /// </summary>
        private int _maxLogSession = 3;

        private Dictionary<string, LogFileItem> _logFileItems = new Dictionary<string, LogFileItem>();

        /// <summary>
        /// Captured at construction and used in the session folder's name.
        /// </summary>
        private DateTime _startSessionTime = DateTime.Now;
        private string _pathLogFolder = string.Empty;
        private string _logFilePath = string.Empty;


        public SaveFileLogOutput(bool isActive, string logFilePath, int session)
        {
            _isActive = isActive;
            _currentSession = session;
            _logFilePath = logFilePath;

            // Session 7 gives a folder named Log_00007_ followed by the start time. Only
            // logFilePath is created here; LogFileItem creates the session folder on its first
            // non-empty save.
            _pathLogFolder = string.Format("{0}/{1}_{2:00000}_{3}", logFilePath, FOLDER_NAME, session, _startSessionTime.ToString(DATE_FORMAT));

            if (!Directory.Exists(logFilePath))
            {
                Directory.CreateDirectory(logFilePath);
            }

            Debug.LogFormat("LogFolder: {0}", _pathLogFolder);
        }


        ~SaveFileLogOutput()
        {
            if (_logOptimizer != null)
            {
                _logOptimizer.OnNeedSaveLog -= OnNeedSaveLog;
                _logOptimizer.Dispose();
            }
        }

        /// <summary>
        /// Deletes old session folders immediately, using the session number given to the
        /// constructor.
        /// </summary>
        public void SetMaxCountLogSession(int val)
        {
            _maxLogSession = val;
            RemoveExpiredLogs();
        }

        public void SetLogStringFabric(ILogStringFabric logMsgFabric)
        {
            _logMsgFabric = logMsgFabric;

            // Pre-creates the "UnityTag" item, the group LogFilterAll assigns to entries with
            // neither a tag nor a sender.
            string defaultGroup = "UnityTag";
            if (!_logFileItems.ContainsKey(defaultGroup))
            {
                _logFileItems.Add(defaultGroup, new LogFileItem(_pathLogFolder, defaultGroup, _startSessionTime, _logMsgFabric));
            }
        }

        /// <summary>
        /// Unhooks the previous optimizer first, so swapping optimizers never leaves two sources
        /// triggering saves.
        /// </summary>
        public void SetLogSaveOptimizer(ILogSaveOptimizer logOptimizer)
        {
            if (_logOptimizer != null)
            {
                _logOptimizer.OnNeedSaveLog -= OnNeedSaveLog;
            }

            _logOptimizer = logOptimizer;
            _logOptimizer.OnNeedSaveLog += OnNeedSaveLog;
        }

        public void ForceSaveFile()
        {

        }

        public override void OutputLog(string group, LogData log)
        {
            if (!_isActive)
            {
                return;
            }

            AddLog(group, log);

            // SaveLogs flushes every group, so an error entry also writes the buffered ordinary
            // entries of other groups.
            if (_logOptimizer.NeedSaveLogs(log))
            {
                SaveLogs();
            }
        }

        private void RemoveExpiredLogs()
        {
            if (!Directory.Exists(_logFilePath))
            {
                return;
            }

            var startFolderName = String.Format("{0}_", FOLDER_NAME);

            string[] dirs = Directory.GetDirectories(_logFilePath, startFolderName+"*");

            List<string> startFolderNames = new List<string>();
            // With session 7 and a maximum of 3, minSession is 5, so folders for sessions 5 to 7
            // are kept. Math.Max keeps the lower bound at 1 for early sessions.
            int minSession = Math.Max(1, (_currentSession - _maxLogSession) + 1);
            for (int i = minSession; i <= _currentSession; i++)
            {
                startFolderNames.Add(string.Format("{0}{1:00000}",startFolderName, i));
            }

            foreach (string path in dirs)
            {
                bool needRemove = true;
                foreach (string name in startFolderNames)
                {
                    // The test runs on the full path; for example, a folder path ending in
                    // Log_00006_<time> contains Log_00006 and is kept.
                    if (path.Contains(name))
                    {
                        needRemove = false;
                        break;
                    }
                }

                if (needRemove)
                {
                    // Deletes the folder and everything in it. An IO failure here propagates to
                    // the caller.
                    Directory.Delete(path, true);
                }
            }
        }



        private void OnNeedSaveLog(object sender, SaveLog e)
        {
            SaveLogs();
        }

        private void AddLog(string group, LogData log)
        {
            LogFileItem logItem = null;
            // Items are created lazily, one per group name, with the formatter current at that
            // moment.
            if (!_logFileItems.ContainsKey(group))
            {
                logItem = new LogFileItem(_pathLogFolder, group, _startSessionTime, _logMsgFabric);
                _logFileItems.Add(group, logItem);
            }
            else
            {
                logItem = _logFileItems[group];
            }

            _logFileItems[group].Add(log);
        }

        private void SaveLogs()
        {
            // Items with an empty buffer return without touching the disk.
            foreach (var kvp in _logFileItems)
            {
                kvp.Value.SaveFile();
            }
        }

    }

}
