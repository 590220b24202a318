/*
 * Archives the log folder and uploads the archive through IServerUploader. This happens when the
 * optimizer flags an entry, when the optimizer raises OnNeedSaveLog, and on ForceSendLog. An
 * archive stays in the archiver's folder until its upload succeeds. Initialize re-sends archives
 * already in that folder, and RemoveOldArchives limits how many remain. SetArchiver, SetUploader
 * and SetUploadLogOptimizer must run before Initialize and before the first log, because later
 * calls dereference what they supply.
 */
using System;
using System.IO;
using UnityEngine;
using Melteria.Logger.Model;

namespace Melteria.Logger.Logic.LogOutput
{
    public class UploadLogToServerOutput : LogOutputBase
    {
        private ILogSaveOptimizer _logOptimizer;
        private IArchiver _archiver;
        private IServerUploader _uploader;

        private bool _isActive;

        private string _serverUrl = string.Empty;
        private string _logFolderPath = string.Empty;
        private string _id = string.Empty;
        private string _productName = string.Empty;

        /// <summary>
        /// Archive count limit that RemoveOldArchives checks before a new archive is created.
        /// </summary>
        private int _maxCountArchives = 1;

        

        public UploadLogToServerOutput(bool isActive, string serverUrl, string logFolderPath, string productName)
        {
            _isActive    = isActive;
            _serverUrl   = serverUrl;
            _productName = productName;
            _logFolderPath = logFolderPath;
        }

        private string Platform
        {
            get
            {
                string platform = string.Empty;
                platform = "Android";
                return platform;
            }
        }

        ~UploadLogToServerOutput()
        {
            if (_logOptimizer != null)
            {
                _logOptimizer.OnNeedSaveLog -= OnNeedSaveLog;
                _logOptimizer.Dispose();
            }
        }

        public void SetArchiver(IArchiver archiver)
        {
            _archiver = archiver;

            // Creating the folder up front lets Initialize and RemoveOldArchives list it.
            if (!Directory.Exists(_archiver.ArchiveFolder))
            {
                Directory.CreateDirectory(_archiver.ArchiveFolder);
            }
        }

        public void SetUserId(string id)
        {
            _id = id;
        }

        public void SetUploader(IServerUploader uploader)
        {
            _uploader = uploader;
        }

        public void SetMaxCountArchives(int maxCountArchives)
        {
            _maxCountArchives = maxCountArchives;
        }

        /// <summary>
        /// Re-sends every file found in the archive folder, one upload per file, each labelled as
        /// Log type with an auto-sending message.
        /// </summary>
        public void Initialize()
        {
            if (Directory.Exists(_archiver.ArchiveFolder))
            {
                var archives = Directory.GetFiles(_archiver.ArchiveFolder);
                foreach (var file in archives)
                {
                    UploadFile(file, "Auto sending of saved logs", LogType.Log);
                }
            }
        }


        /// <summary>
        /// Unhooks the previous optimizer first, so only one source can trigger sends.
        /// </summary>
        public void SetUploadLogOptimizer(ILogSaveOptimizer logOptimizer)
        {
            if (_logOptimizer != null)
            {
                _logOptimizer.OnNeedSaveLog -= OnNeedSaveLog;
            }

            _logOptimizer = logOptimizer;
            _logOptimizer.OnNeedSaveLog += OnNeedSaveLog;
        }

        public override void OutputLog(string group, LogData log)
        {
            if (!_isActive)
            {
                return;
            }

            // Only flagged entries trigger an upload, and the entry's message and type become the
            // report text.
            if (_logOptimizer.NeedSaveLogs(log))
            {
                SendLog(log);
            }
        }

        public void ForceSendLog()
        {
            SendLog();
        }

        private void OnNeedSaveLog(object sender, SaveLog e)
        {
            SendLog();
        }

        /// <summary>
        /// A null log covers both ForceSendLog and the optimizer's lifecycle event; both are
        /// labelled "Force send by User" with Log type.
        /// </summary>
        private void SendLog(LogData log = null)
        {
            RemoveOldArchives();
            var archivePath = _archiver.CreateArchive(_logFolderPath);
            string logMsg = string.Empty;
            LogType logType = LogType.Log;
            if (log != null)
            {
                logMsg = log.Message;
                logType = log.Type;
            }
            else
            {
                logMsg = "Force send by User";
            }

            UploadFile(archivePath, logMsg, logType);
        }

        private void UploadFile(string archivePath, string msg, LogType logType)
        {
            if (!File.Exists(archivePath))
            {
                Debug.LogWarningFormat("Don`t exist archive by path: {0}", archivePath);
                return;
            }

            // Message holds the full details, one per line. MessageHeader is a comma-separated
            // one-line summary that ServerUploader sends as the subject.
            UploadFileInfo info = new UploadFileInfo();
            var sbMsg = new System.Text.StringBuilder();
            sbMsg.Append(string.Format("Product: {0}\n", _productName));
            sbMsg.Append(string.Format("Platform: {0}\n", Platform));
            sbMsg.Append(string.Format("Id: {0}\n", _id));
            sbMsg.Append(string.Format("LogType: {0}\n", logType));
            sbMsg.Append(string.Format("DeviceType: {0}\n", SystemInfo.deviceType));
            sbMsg.Append(string.Format("DeviceModel: {0}\n", SystemInfo.deviceModel));
            sbMsg.Append(string.Format("DeviceName: {0}\n", SystemInfo.deviceName));
            sbMsg.Append(string.Format("LogMsg: {0}\n", msg));

            var sbMsgHeader = new System.Text.StringBuilder();
            sbMsgHeader.Append("Logger ");
            sbMsgHeader.Append(string.Format("Product: {0},", _productName));
            sbMsgHeader.Append(string.Format("Platform: {0},", Platform));
            sbMsgHeader.Append(string.Format("Id: {0},", _id));
            sbMsgHeader.Append(string.Format("LogType: {0},", logType));
            sbMsgHeader.Append(string.Format("DeviceType: {0},", SystemInfo.deviceType));
            sbMsgHeader.Append(string.Format("DeviceModel: {0}", SystemInfo.deviceModel));

            info.Message = sbMsg.ToString();
            info.MessageHeader = sbMsgHeader.ToString();
            Debug.LogFormat("Start UploadFile: {0}", archivePath);
           
            _uploader.UploadFile(archivePath, info, OnCompleteUpload);
        }

        /// <summary>
        /// Runs only when the count exceeds the limit. For example, with a limit of 2 and 4 files
        /// present, the loop deletes 4 - 2 + 1 = 3 files before the new archive is made.
        /// </summary>
        private void RemoveOldArchives()
        {
            var archives = Directory.GetFiles(_archiver.ArchiveFolder);
            if (archives.Length > _maxCountArchives)
            {
                for (int i = 0; i < (archives.Length - _maxCountArchives + 1); i++)
                {
                    File.Delete(archives[i]);
                }                
            }
        }

        /// <summary>
        /// Only a successful upload deletes the archive. A failed one stays on disk, and the next
        /// Initialize sends it again.
        /// </summary>
        private void OnCompleteUpload(bool isSuccess, string path)
        {
            if (isSuccess && File.Exists(path))
            {
                File.Delete(path);
            }
            Debug.LogFormat("Completed UploadFile: {0} - {1}", path, isSuccess);
        }

    }

}
