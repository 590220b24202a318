/*
 * File access contracts. A manager initialised with the XSF server checks whether files exist,
 * hands out its version manager and returns file text through a callback that takes a
 * FileResponseState and a string. The version manager reads and sets version strings by relative
 * file name, one at a time or from a dictionary. A request object keeps a mode and a list of
 * callbacks with that same shape.
 */
using System;

namespace CalveVel.Helpers.FileSystem.Model
{
    public interface IFileManager
    {
        void Init(CalveVel.Helpers.XSF.Model.ICustomXsfServer xsfServer);
        bool FileExists(string filePath);
        IFileVersionManager GetFileVersionManager();
        void GetFileAsString(string relativeFilePath, Action<FileResponseState, string> callback, FileRequestMode mode = FileRequestMode.Normal);
    }

    public interface IFileVersionManager
    {
        void Init(string fileVersionPath);
        string GetFileVersion(string relativeFileName);
        void SetFileVersion(string relativeFileName, string fileVersion);
        void SetMultipleFilesVersions(System.Collections.Generic.Dictionary<string, string> keyValuePairs);
    }

    public interface IFileRequestObject
    {

        FileRequestMode RequestMode { get; }

        System.Collections.Generic.List<Action<FileResponseState, string>> StoredCallbacks { get; }

        void UpdateRequestmode(FileRequestMode mode);

        void StoreCallback(Action<FileResponseState, string> callback);
    }
}
