/*
 * Reads read-only static data as JSON TextAssets from Unity Resources and keeps one encrypted JSON
 * state file per subclass on disk. Subclasses only assign the protected name fields in their
 * constructors. Every state path is built from those names plus a base data folder, which is
 * picked by platform and cached. Saving serializes the state, encrypts it with
 * CryptoScript.CryptToStr and rewrites the file, while loading reads it, decrypts it with
 * CryptoScript.Decrypt and deserializes it. Static data are parsed as plain JSON with no
 * decryption.
 */
using System.IO;
using Assets.Scripts.Serialization;
using BubbleBirds5.Encryption;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Serialization;

namespace Assets.Scripts.StorageManager
{
    using System.Collections.Generic;
    using Chests.StaticData;
    using QuestSystem.StaticData;
    using TutorialSystem.StaticData;

    /// <summary>
    /// Both type parameters are limited to classes so that failed loads can return null and the
    /// non-generic deserialization result can be cast with as.
    /// </summary>
    internal abstract class BaseStorageManager<TStaticData, TState> : IStorageManager<TStaticData, TState>
        where TStaticData : class
        where TState : class
    {
        private const string DEFAULT_FILE_EXTENSION = "json";
        private const string BINARY_FILE_EXTENSION = "jmd";

        private const string RESOURCE_FOLDER = "Resources";

        /// <summary>
        /// Set by subclasses and read as a path relative to a Resources folder, both for single
        /// loads and for LoadAll.
        /// </summary>
        protected string StaticDataFolder    = string.Empty;
        protected string PersistantDataFolder = string.Empty;
        protected string PersistantStateFolder   = string.Empty;
        protected string StateFileName = string.Empty;

        /// <summary>
        /// Cache for the base folder: it stays empty until the first GetAppDataFolderPath call and
        /// always ends in "/Data/" once set.
        /// </summary>
        private string _dataFolderPath;

        private const string SEARCH_PATTERN = "*.json";

        
        protected BaseStorageManager()
        {
        }

        /// <summary>
        /// Checks any name inside the state folder with the same .json extension the saved state
        /// uses; the parameterless overload checks StateFileName instead.
        /// </summary>
        public bool IsStateFileExist(string fileName)
        {
            var pathStateFile = GetStateFilePath(fileName);
            return File.Exists(pathStateFile);
        }
		
       public string GetPersistantStateFolder()
        {   
            string persistantStateFolder = string.Format("{0}/{1}", GetAppDataFolderPath(), PersistantStateFolder);
            return persistantStateFolder;
        }

        public bool IsStateFileExist()
        {
            string stateFilePath = GetStateFilePath(StateFileName);
            return File.Exists(stateFilePath);
        }

        /// <summary>
        /// Resources.Load takes a path without extension below a Resources folder, here
        /// StaticDataFolder/fileName, and null is returned when no TextAsset lies there.
        /// </summary>
        public TStaticData LoadStaticData(string fileName)
        {
            var pathData = GetStaticDataFilePath(fileName);
            var textAsset = Resources.Load(pathData) as TextAsset;
            if (textAsset == null)
            {
                return null;
            }

            return LoadStaticData(textAsset);
        }

        /// <summary>
        /// If the deserialized object is not a TStaticData, as turns it into null, which
        /// LoadAllStaticDatas treats as a failed file.
        /// </summary>
        private TStaticData LoadStaticData(TextAsset textAsset)
        {
            return Serialization.Serialization.Json.DeSerialize(textAsset.text, typeof(TStaticData)) as TStaticData;
        }

        public void SaveStateToFile(TState state)
        {
            WriteJsonToFile(state);
        }

        /// <summary>
        /// The directory is created first so the FileStream does not fail on the first save. The
        /// old file is deleted because FileMode.OpenOrCreate does not truncate, so a shorter new
        /// text would otherwise leave trailing bytes of the previous one.
        /// </summary>
        private void WriteJsonToFile(TState state)
        {
            var dataPath = GetPathData();

            var stateFile = GetStateFilePath(StateFileName);
            if (!Directory.Exists(dataPath))
                Directory.CreateDirectory(dataPath);

            if (File.Exists(stateFile))
                File.Delete(stateFile);


            using (FileStream fs = new FileStream(stateFile, FileMode.OpenOrCreate, FileAccess.Write))
            {
                using (var sw = new StreamWriter(fs))
                {
                     var json = Serialization.Serialization.Json.Serialize(state);            
                    // Encryption runs after serialization, so LoadStateFromFile must decrypt
                    // before it deserializes.
                    json = CryptoScript.CryptToStr(json);
                    sw.Write(json);

                }
            }
        }

        /// <summary>
        /// Returns null when no state file exists, so callers have to treat null as no saved state.
        /// </summary>
        public TState LoadStateFromFile()
        {
            string stateFile = GetStateFilePath(StateFileName);
            TState state = null;
            string json = string.Empty;
            if (File.Exists(stateFile))
            {
                json = File.ReadAllText(stateFile);
                
                json = CryptoScript.Decrypt(json);
                
                 state = Serialization.Serialization.Json.DeSerialize<TState>(json);
            }
            else
            {
                return null;
            }
            return state;
        }

        /// <summary>
        /// Loads every TextAsset under StaticDataFolder; files that do not deserialize are logged
        /// and skipped, so the list can be shorter than the asset count or empty.
        /// </summary>
        public List<TStaticData> LoadAllStaticDatas()
        {
            var staticDatas = new List<TStaticData>();
            var assetTexts = LoadAllTextAssets();
            foreach (var textAsset in assetTexts)
            {
                var staticData = LoadStaticData(textAsset);
                if (staticData != null)
                {
                    staticDatas.Add(staticData);
                }
                else
                {
                    Debug.LogFormat("{0} LoadAllStaticDatas : can not load static data: {1}", this.GetType().Name,
                        textAsset);
                }
            }

            return staticDatas;
        }

       

        private TextAsset[] LoadAllTextAssets()
        {
            var subFolder = StaticDataFolder;
            var assetText = Resources.LoadAll<TextAsset>(subFolder);

            return assetText;
        }
        
        private string GetFileExtension()
        {
            return DEFAULT_FILE_EXTENSION;
        }

        private string GetPathData()
        {
            return string.Format("{0}/{1}", GetAppDataFolderPath(), PersistantStateFolder);
        }

        /// <summary>
        /// The result joins the base folder, PersistantStateFolder and fileName, with the extension
        /// from GetFileExtension.
        /// </summary>
        private string GetStateFilePath(string fileName)
        {
            var fileExtension = GetFileExtension();
            var path = string.Format("{0}/{1}.{2}", GetPathData(), fileName, fileExtension);
            return path;
        }

        private string GetStaticDataFilePath(string fileName)
        {
            var path = string.Format("{0}/{1}", this.StaticDataFolder, fileName);
            return path;
        }

        /// <summary>
        /// Gives an absolute path into the project's Resources folder under Application.dataPath,
        /// unlike GetStaticDataFilePath, which is relative for Resources.Load.
        /// </summary>
        protected string GetStaticDataFolder()
        {
            var path = string.Format("{0}/{1}/{2}", Application.dataPath, RESOURCE_FOLDER, StaticDataFolder);
            return path;
        }


        /// <summary>
        /// On Android and iOS the base is persistentDataPath plus "/Data/". Elsewhere the last
        /// segment of Application.dataPath is cut off, so "C:/Game/Game_Data" yields
        /// "C:/Game/Data/". The result is cached, so later calls skip the platform check.
        /// </summary>
        private string GetAppDataFolderPath()
        {
            if (string.IsNullOrEmpty(_dataFolderPath))
            {
                if ((Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer))
                {
                    _dataFolderPath = string.Format("{0}{1}", Application.persistentDataPath, "/Data/");
                }
                else
                {
                    var folder = Application.dataPath;
                    folder = folder.Substring(0, folder.LastIndexOf('/'));
                    _dataFolderPath = string.Format("{0}{1}", folder, "/Data/");
                }
            }
            return _dataFolderPath;
        }

   
    }
}
