using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalveVel.Application
{
    /// <summary>
    /// Maps scene types to build scene names, which all carry the "(xHD) " prefix, for example
    /// "(xHD) Menu".
    /// </summary>
    public class ApplicationInfo
    {
        private static readonly Rect XHD_MIN = new Rect(0, 0, 1080, 1824);
        private static readonly Rect XHD_MAX = new Rect(0, 0, 1200, 1920);

        /// <summary>
        /// Scene names are compared exactly, so renaming a scene in the build means changing its
        /// entry here.
        /// </summary>
        private static Dictionary<TypeScenes, string> _scenesName = new Dictionary<TypeScenes, string>()
        {
            {TypeScenes.menu, GetSceneName("Menu")},
            {TypeScenes.metaGame, GetSceneName("MetaGame")},
            {TypeScenes.game, GetSceneName("Game")},
			{TypeScenes.space, GetSceneName("CardsLocation")},
			{TypeScenes.bonusLocation, GetSceneName("BonusLocation")}
        };
       
        #region Static Methods
        /// <summary>
        /// Gets the name of the scene from TypeScenes.
        /// </summary>
        /// <returns>The scene name.</returns>
        /// <param name="typeScene">Type scene.</param>

        public static string GetSceneName(TypeScenes typeScene)
        {       
                // A type with no entry, such as none, is logged as an error and gives an empty
                // name.
                if (_scenesName.ContainsKey(typeScene))
                {
                    return _scenesName[typeScene];
                }
                else
                {  

                    Debug.LogError("Error type scenes !!! Add scenes to dictionary.");
                    return string.Empty;
                }            
        }

        /// <summary>
        /// Gets the type of the scene from scene name.
        /// </summary>
        /// <returns>The type scene.</returns>
        /// <param name="nameScene">Name scene.</param>
        public static TypeScenes GetTypeScene(string nameScene)
        {
            // An unknown name gives TypeScenes.none; if two types shared a name, the first one
            // enumerated would be returned.
            var result = TypeScenes.none;

            foreach (var item in _scenesName)
            {
                if (item.Value.Equals(nameScene))
                {
                    return item.Key;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the path to the streaming assets.
        /// </summary>
        /// <value>The streaming assets path.</value>
        public static string StreamingAssetsPath
        {
            get
            {
                // This is the path inside the Android APK, made by appending "!/assets" to the
                // data path.
                return UnityEngine.Application.dataPath + "!/assets";
            }
        }

        /// <summary>
        /// Gets the URL to the streaming assets.
        /// </summary>
        /// <returns>The streaming assets URL.</returns>
        /// <param name="localFilePath">Local file path.</param>
        public static string GetStreamingAssetsURL(string localFilePath)
        {
            // The combined and normalised path is never used; the returned URL is built from
            // Unity's streamingAssetsPath without the space escaping.
            var path = System.IO.Path.Combine(StreamingAssetsPath, localFilePath);
            path = NormalizeURL(path);
            return string.Format("{0}/{1}", UnityEngine.Application.streamingAssetsPath, localFilePath);
        }

        /// <summary>
        /// Normalizes the URL.
        /// </summary>
        /// <returns>The URL.</returns>
        /// <param name="url">URL.</param>
        public static string NormalizeURL(string url)
        {
            // Only spaces are escaped, for example "my file.txt" becomes "my%20file.txt"; no other
            // character is encoded.
            var wwwURL = url.Replace(" ", "%20");
            return wwwURL;
        }

        /// <summary>
        /// Gets the rect min.
        /// </summary>
        /// <returns>The rect minimum.</returns>
        public static Rect GetMinRect()
        {
            return XHD_MIN;
        }

        /// <summary>
        /// Gets the rect max.
        /// </summary>
        /// <returns>The max rect.</returns>
        public static Rect GetMaxRect()
        {
            return XHD_MAX;
        }

        /// <summary>
        /// Paths for documents file.
        /// </summary>
        /// <returns>The for documents file.</returns>
        public static string PathForDocumentsFile()
        {
            // On mobile the data lives in persistent storage; elsewhere it sits in a Data folder
            // beside the folder that holds dataPath.
            if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer || UnityEngine.Application.platform == RuntimePlatform.Android)
            {
                return UnityEngine.Application.persistentDataPath + "/Data/";
            }

            var path = UnityEngine.Application.dataPath;
            // This assumes dataPath contains a '/'; without one, LastIndexOf returns -1 and
            // Substring throws.
            path = path.Substring(0, path.LastIndexOf('/'));

            return path + "/Data/";
        }

        /// <summary>
        /// Gets the name of the scene.
        /// </summary>
        /// <returns>The scene name.</returns>
        /// <param name="name">Name.</param>
        static string GetSceneName(string name)
        {
            return string.Format("({0}) {1}", "xHD", name);
        }
        #endregion
    }
}
