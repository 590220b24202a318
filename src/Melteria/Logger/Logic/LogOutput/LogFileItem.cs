/*
 * Buffers log entries for one group in memory, each stamped with the time it was added. SaveFile
 * formats them through the injected ILogStringFabric and appends them to a .txt file named after
 * the group inside the log folder. Each SaveFile writes only the entries added since the previous
 * call, and write errors go to the Unity console instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using UnityEngine;
using Melteria.Logger.Model;

namespace Melteria.Logger.Logic.LogOutput
{
    public sealed class LogFileItem
    {

        /// <summary>
        /// Per-entry estimate for the initial StringBuilder capacity: 10 entries reserve 1500
        /// characters, and longer text simply grows the builder.
        /// </summary>
        private const int AVERAGE_LENGHT_LOG = 150;

        /// <summary>
        /// Pairs an entry with its local time at Add; that time, not the save time, is what gets
        /// printed.
        /// </summary>
        public class ExtendedLogData
        {
            public LogData LogData;
            public DateTime Time;

        }

        private ILogStringFabric _logMsgFabric;
        private string _pathLogFolder = string.Empty;
        private string _fullPathForSave = string.Empty;

        private List<ExtendedLogData> _logs = new List<ExtendedLogData>();

        public LogFileItem(string pathLogFolder, string group, DateTime timeStartSession, ILogStringFabric logMsgFabric)
        {
            _pathLogFolder = pathLogFolder;
            _logMsgFabric = logMsgFabric;

            // Slashes become dots, and newlines and semicolons are removed, so group "UI/Menu" is
            // written to "UI.Menu.txt" in the folder.
            string validGroup = group.Replace("/", ".");
            validGroup = validGroup.Replace("\\", ".");
            validGroup = validGroup.Replace("\n", string.Empty);
            validGroup = validGroup.Replace(";", string.Empty);

            _fullPathForSave = string.Format("{0}/{1}.txt", _pathLogFolder, validGroup);
        }

        public void Add(LogData log)
        {
            ExtendedLogData extendedLog = new ExtendedLogData
            {
                LogData = log,
                Time = DateTime.Now
            };

            _logs.Add(extendedLog);
        }

        public void SaveFile()
        {
            // With nothing buffered, neither the folder nor the file is created.
            if (_logs.Count == 0)
            {
                return;
            }

            StringBuilder sbLog = new StringBuilder(_logs.Count * AVERAGE_LENGHT_LOG);
            foreach (ExtendedLogData log in _logs)
            {
                sbLog.Append(_logMsgFabric.CreateLog(log.Time, log.LogData));
                sbLog.Append("\n");
            }

            _logs.Clear();
            try
            {
                if (!Directory.Exists(_pathLogFolder))
                {
                    Directory.CreateDirectory(_pathLogFolder);
                }

                // Appends when a file from an earlier save exists, so repeated saves in one
                // session build up a single file per group.
                FileMode fileMode = File.Exists(_fullPathForSave) ? FileMode.Append : FileMode.Create;
                // FileShare.Write lets other writers open the same file while this stream is open.
                using (var fileStream = new FileStream(_fullPathForSave, fileMode, FileAccess.Write, FileShare.Write))
                {                    
                    using (var writer = new StreamWriter(fileStream))
                    {
                        string rawText = sbLog.ToString();
                        if (!String.IsNullOrEmpty(rawText))
                        {
                            writer.Write(rawText);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are reported to the Unity console, and no exception leaves SaveFile.
                Debug.LogError(string.Format("SaveFile: error writing to file {0}\r\n{1}",
                                             _fullPathForSave, ex));
            }
        }

    }


}
