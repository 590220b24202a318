/*
 * One sequence of daily rewards with its own day index, kept in ObscuredPrefs under a key built
 * from the set's id so that each set keeps separate progress. Reading wraps an out-of-range stored
 * day to 0.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

namespace BubbleBirds5.Controller.DailyBonus
{
    [System.Serializable]
    public class SetDailyReward
    {
        [SerializeField]
        private IdSetDailyReward idSet = default(IdSetDailyReward);

        [SerializeField]
        private List<DataDailyReward> rewardByDay = new List<DataDailyReward>();

        /// <summary>
        /// -1 means the day has not yet been read from storage; the StorageDay setter also updates
        /// this cache.
        /// </summary>
        private int _curActiveDay = -1;

        private int StorageDay
        {
            get
            {
                return ObscuredPrefs.GetInt(string.Format("StorageDay_{0}", idSet.ToString()));
            }
            
            set
            {
                _curActiveDay = value;
                ObscuredPrefs.SetInt(string.Format("StorageDay_{0}", idSet.ToString()), value);
                ObscuredPrefs.Save();
            }
        }
        
        public int CurDayReward
        {
            get
            {
                if (_curActiveDay < 0)
                    _curActiveDay = StorageDay;

                if (_curActiveDay >= rewardByDay.Count)
                    _curActiveDay = 0;

                return _curActiveDay;
            }
        }

        public DataDailyReward GetCurDayReward()
        {
            return rewardByDay[CurDayReward];
        }

        /// <summary>
        /// Advances by one day and returns true only when the index wraps back to 0, which tells
        /// the caller to move to the next set. Example: with 7 days at index 6, next is 7, which
        /// wraps to 0 and returns true.
        /// </summary>
        public bool SetNextReward()
        {
            bool ret = false;

            int next = CurDayReward + 1;

            if (next >= rewardByDay.Count)
            {
                next = 0;
                ret = true;
            }

            StorageDay = next;

            return ret;
        }
    }
}
