/*
 * Caches chest static data in one lazily created instance: Init creates it if needed and reloads
 * the list from the storage manager's chest loader. After that, lookups by ID search the cached
 * list.
 */
using Assets.Scripts.Chests.View;
using Assets.Scripts.Chests.StaticData;
using Assets.Scripts.StorageManager;
using System.Collections.Generic;

namespace Assets.Scripts.Chests
{
    public class ChestDataBase
    {
        private static ChestDataBase _instance;
        private readonly List<ChestStaticData> _allAvailableChests = new List<ChestStaticData>();

        public static void Init()
        {
            CheckInstance();
            // Clearing before loading means a second Init replaces the list rather than appending
            // duplicates.
            _instance.LoadChestStaticData();        
        }

        /// <summary>
        /// Returns null before Init or when nothing was loaded. Otherwise it returns the first
        /// chest whose ID equals chestID, or null if none does.
        /// </summary>
        public static ChestStaticData GetChestStaticDataByID(string chestID)
        {
            if(_instance == null || _instance._allAvailableChests.Count == 0)
                return null;

            return _instance.GetChestStaticDataByIDInner(chestID);
        }

        /// <summary>
        /// Call Init first, since this reads the instance without a null check. The cached list
        /// itself is returned, so changes to it alter the cache.
        /// </summary>
        public static List<ChestStaticData> GetAllChestStaticDatas()
        {
            return _instance._allAvailableChests;
        }

        private static void CheckInstance()
        {
            if (_instance == null)
                _instance = new ChestDataBase();
        }

        private ChestDataBase()
        {

        }

        private ChestStaticData GetChestStaticDataByIDInner(string chestID)
        {
            ChestStaticData chestStaticData =
                _allAvailableChests.Find(chestData => chestData.ID.Equals(chestID));

            return chestStaticData;
        }

        private void LoadChestStaticData()
        {
            _allAvailableChests.Clear();
            List<ChestStaticData> availableChestStaticDatas = 
                StorageManager.StorageManager.Chest.LoadAllStaticDatas();

            _allAvailableChests.AddRange(availableChestStaticDatas);
        }
    }
}
