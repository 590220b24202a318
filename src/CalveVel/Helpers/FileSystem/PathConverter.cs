/*
 * Converts between file paths as the server names them and absolute paths in the local data
 * folder. Init must run first: it fixes the local data folder from the platform, and the remote
 * content and version folders from build settings. RelativeToAbsolute strips those remote prefixes
 * and roots the rest in the data folder, while AbsoluteToRelative removes the data folder or the
 * XSF URL root.
 */
using UnityEngine;
using CalveVel.Helpers.FileSystem.Model;

namespace CalveVel.Helpers.FileSystem
{
    public class PathConverter : IPathConverter
    {
        private string _localDataFolder;
        private string _remoteContentFolder;
        private string _remoteContentVersionFolder;

        public PathConverter()
        {
        }

        public void Init()
        {
            if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer
                || UnityEngine.Application.platform == RuntimePlatform.Android)
            {
                _localDataFolder = string.Format("{0}{1}", UnityEngine.Application.persistentDataPath, "/Data/");
            }
            else
            {
                // Desktop and editor builds use the folder above dataPath: with dataPath
                // /Games/App/App_Data the data folder is /Games/App/Data/.
                string platformDataFolder = UnityEngine.Application.dataPath.Substring(0, UnityEngine.Application.dataPath.LastIndexOf('/'));
                _localDataFolder = string.Format("{0}{1}", platformDataFolder, "/Data/");
            }
            _remoteContentFolder = string.Format("{0}/", BuildDataSettings.Get.contentFolderPath);
            _remoteContentVersionFolder = string.Format("/{0}/", BuildDataSettings.Get.ActualVersionBundle);
        }

        public string RelativeToAbsolute(string relativePath)
        {
            // With content folder content/ and version folder /v3/, content/items/v3/img/a.png
            // becomes img/a.png, and content/img/a.png, which has no version folder, also becomes
            // img/a.png; the result then gets the data folder prefix.
            if (relativePath.StartsWith(_remoteContentFolder))
            {
                int contentVersionIndex =
                    relativePath.IndexOf(_remoteContentVersionFolder, System.StringComparison.Ordinal);

                if (contentVersionIndex != -1)
                {
                    relativePath = relativePath.Substring(contentVersionIndex + _remoteContentVersionFolder.Length);
                }
                else
                {
                    relativePath = relativePath.Substring(_remoteContentFolder.Length);
                }
            }

            // A path already under the data folder is returned unchanged, so a second conversion
            // adds nothing.
            if (!relativePath.StartsWith(_localDataFolder))
            {
                return string.Format("{0}{1}", _localDataFolder, relativePath);
            }

            return relativePath;
        }

        public string AbsoluteToRelative(string absolutePath)
        {
            if (absolutePath.StartsWith(_localDataFolder))
            {
                return absolutePath.Substring(_localDataFolder.Length);
            }

            // Despite its name, this holds the index of the XSF root segment; the text after that
            // segment is returned, or the whole path when the segment is absent.
            int xsfRootFolderLength =
                absolutePath.IndexOf(FileSystemConsts.XsfUrlRootFolder, System.StringComparison.Ordinal);

            return xsfRootFolderLength == -1
                ? absolutePath
                : absolutePath.Substring(xsfRootFolderLength + FileSystemConsts.XsfUrlRootFolder.Length);
        }
    }
}
