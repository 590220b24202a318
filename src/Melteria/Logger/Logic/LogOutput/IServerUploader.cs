/*
 * Uploads a file by path, then reports a bool and a string when done.
 */
using System;

namespace Melteria.Logger.Logic.LogOutput
{
    public interface IServerUploader
    {
        void UploadFile(string path, UploadFileInfo info, Action<bool, string> onComplete);
    }
}
