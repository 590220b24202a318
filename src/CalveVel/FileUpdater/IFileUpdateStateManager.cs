/*
 * Init takes an IFileVersionManager and a completion callback; GetFilesDict returns string-keyed
 * FileUpdateRequestItem entries.
 */
using System;
using System.Collections.Generic;
using CalveVel.Helpers.FileSystem.Model;

namespace CalveVel.FileUpdater
{
    public interface IFileUpdateStateManager
    {
        void Init(IFileVersionManager fileVersionManager, Action initComplete);
        Dictionary<string, FileUpdateRequestItem> GetFilesDict();
    }
}
