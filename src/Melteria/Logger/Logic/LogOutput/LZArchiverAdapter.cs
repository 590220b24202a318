/*
 * Archives a log folder into one zip file per call, named from the session number and the local
 * time and placed in the archive folder given at construction.
 */
using System;
using System.IO;
using UnityEngine;

namespace Melteria.Logger.Logic.LogOutput
{
    public class LZArchiverAdapter : IArchiver
    {
        private const string DATE_FORMAT = "dd.MM.yy_HH.mm.ss";

        /// <summary>
        ///     номер сессии
        /// </summary>
        private int _session;

        /// <summary>
        ///     папка с архивами
        /// </summary>
        private string _archivePath = string.Empty;

        public LZArchiverAdapter(string archivePath, int session)
        {
            _archivePath = archivePath;
            _session = session;
        }

        /// <summary>
        ///     папка с архивами логов
        /// </summary>
        public string ArchiveFolder => _archivePath;

        /// <summary>
        ///     Создает архив лога
        /// </summary>
        public string CreateArchive(string sourceDir)
        {
            //формат имени 'Log_<номер сессии>_<дата архивации>.zip'

            var archivePath = string.Format("{0}/Log_{1:00000}_{2}.zip",
                _archivePath, _session, DateTime.Now.ToString(DATE_FORMAT));

            // Session 42 renders as 00042, while numbers over five digits print in full; the
            // folder is created first so the zip has somewhere to be written.
            if (!Directory.Exists(_archivePath))
            {
                Directory.CreateDirectory(_archivePath);
            }

            Debug.LogFormat("archive path: {0}", archivePath);

            lzip.compressDir(sourceDir, 9, archivePath, false);

            // Callers get the full path of the new zip.
            return archivePath;
        }

    }
}
