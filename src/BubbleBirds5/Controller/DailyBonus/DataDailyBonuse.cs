/*
 * Holds the configured reward sets and the index of the active one, keeping that index in
 * ObscuredPrefs so it lasts across sessions. A cached value of -1 means the index has not been
 * read yet, and reads wrap an out-of-range index to 0.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

namespace BubbleBirds5.Controller.DailyBonus
{
    public class DataDailyBonuse : MonoBehaviour
    {

        [SerializeField]
        private List<SetDailyReward> setsReward = new List<SetDailyReward>();

        /// <summary>
        /// -1 means not yet loaded; the StorageSet setter also updates this cache.
        /// </summary>
        private int _curActiveSet = -1;

        private int StorageSet
        {
            get
            {
                return ObscuredPrefs.GetInt("StorageSetDailyBonuse");
            }

            set
            {
                _curActiveSet = value;
                ObscuredPrefs.SetInt("StorageSetDailyBonuse", value);
                ObscuredPrefs.Save();
            }
        }

        public int CurActiveSet
        {
            get
            {
                if (_curActiveSet < 0)
                    _curActiveSet = StorageSet;

                if (_curActiveSet >= setsReward.Count)
                    _curActiveSet = 0;

                return _curActiveSet;
            }
        }

        public SetDailyReward GetCurSetReward()
        {
            return setsReward[CurActiveSet];
        }

        /// <summary>
        /// Advances by one set and wraps: with 3 sets, index 2 becomes 0. The result is written to
        /// storage and to the cache.
        /// </summary>
        public void SetNextSet()
        {
            int next = CurActiveSet + 1;

            if (next >= setsReward.Count)
            {
                next = 0;
            }

            StorageSet = next;
        }
    }
}
