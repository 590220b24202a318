/*
 * Persists two flags in PlayerPrefs as 1 or 0. Each flag is read from PlayerPrefs once into a
 * static cache, and a missing key reads as false. A write touches PlayerPrefs only when the value
 * changes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BubbleBirds5.LocalData
{
    public class LocalDataController
    {
        public static bool IsGetNeedMoreBird
        {
            get { return GetValue(keyIsGetNeedMoreBird); }
            set { SetValue(keyIsGetNeedMoreBird, value); }
        }

        public static bool IsBuyStarterPack
        {
            get { return GetValue(keyIsBuyStarterPack); }
            set { SetValue(keyIsBuyStarterPack, value); }
        }

        #region

        private static void SetValue(string key, bool val)
        {
            // The read fills the cache first, so the comparison works even before the first read.
            // Writing an unchanged value skips the PlayerPrefs save.
            if (GetValue(key) != val)
            {
                localBoolData[key] = val;
                PlayerPrefs.SetInt(key, val ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        private static bool GetValue(string key)
        {
            if (!localBoolData.ContainsKey(key))
                localBoolData.Add(key, PlayerPrefs.GetInt(key, 0) == 1);

            return localBoolData[key];
        }

        #endregion

        /// <summary>
        /// This key string is what is stored on the device. It does not match the property name,
        /// and changing it would drop flags already saved.
        /// </summary>
        private static string keyIsGetNeedMoreBird = "keyIsShowNeedMoreBird";
        private static string keyIsBuyStarterPack = "keyIsBuyStarterPack";

        private static Dictionary<string, bool> localBoolData = new Dictionary<string, bool>();
    }
}
