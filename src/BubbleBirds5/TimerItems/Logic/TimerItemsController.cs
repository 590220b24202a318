/*
 * Keeps the live TimerItem list in step with the timer records in the user profile, using server
 * time. On init and on each profile update it fetches server time, builds items for the profile
 * records, updates their states and drops those expired or unavailable. Each server-time update
 * re-evaluates every item the same way. Adding extends an existing item's expiry or creates a
 * profile record expiring that long after server now; removing deletes the profile record and
 * invalidates the item.
 */
using BubbleBirds5.Controller;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.Time;
using CalveVel.Profile;
using BubbleBirds5.GlobalEvents;


namespace BubbleBirds5.TimerItems.Logic
{
    public class TimerItemsController : PermanentSingleton<TimerItemsController>
    {
        /// <summary>
        /// An id maps to at most one item here, since CreateTimerItem reuses an existing match.
        /// </summary>
        [SerializeField]
        List<TimerItem> _allTimerItems = new List<TimerItem>();
        private bool _enableLog = false;

        public override void Init()
        {
            GEvents.AddListener<GE_Common.UpdateUserProfile>(OnUpdateUserProfile);
            GEvents.AddListener<GE_Common.UpdateServerTime>(OnUpdateServerTime);
            
            // Loading waits for server time; until the callback runs, GetTimerItem finds nothing
            // that has not been added since.
            PermanentSingleton<TimeManager>.Instance.GetTime(OnCompletedSynchTime, null);
            
            base.Init();
        }

        public override void Dispose()
        {
            GEvents.RemoveListener<GE_Common.UpdateUserProfile>(OnUpdateUserProfile);
            GEvents.RemoveListener<GE_Common.UpdateServerTime>(OnUpdateServerTime);

            base.Dispose();
        }

        public TimerItem GetTimerItem(string idItem)
        {
            // Linear search by id; returns null if absent.
            return _allTimerItems.Find((val) =>
            {
                return val.IDItem.Equals(idItem);
            });
        }
         
        public void AddTimerItem(string idItem, TimeSpan timer, Action completeAdd = null)
        {
            // The work runs inside the time callback, so completeAdd fires only after the item has
            // been updated.
            PermanentSingleton<TimeManager>.Instance.GetTime((serverTime, obj) =>
            {
                TimerItem item = GetTimerItem(idItem);
                if (item != null)
                {
                    item.IsInvalid = false;
                    // Time is added to the old expiry, not to now: a timer with 2 minutes left
                    // plus a 5-minute add ends 7 minutes from now.
                    item.ExpiredTime = item.ExpiredTime.Add(timer);
                    item.UpdateState(serverTime);
                }
                else
                {
                    DateTime expireTime = PermanentSingleton<TimeManager>.Instance.GetOffsetDateFromNowServer(timer);
                    // The record is saved into the current profile before the runtime item is
                    // built from it.
                    TimerItemData newData = PermanentSingleton<ProfileController>.Instance.Current.TimerItems.AddTemporaryItem(idItem, expireTime);

                    TimerItem newItem = CreateTimerItem(newData);
                    newItem.UpdateState(serverTime);
                }

                if (completeAdd != null)
                {
                    completeAdd();
                }
            }, null);
        }

        public void RemoveTimerItem(string idItem)
        {
            if (_enableLog)
            {
                Debug.LogFormat("RemoveTimerItem {0}", idItem);
            }
            TimerItem item = GetTimerItem(idItem);

            // The profile record is removed even when no runtime item exists for the id.
            PermanentSingleton<ProfileController>.Instance.Current.TimerItems.RemoveTemporaryItem(idItem);
            
            if (item != null)
            {
                _allTimerItems.Remove(item);
                // Invalidating after removal broadcasts an inactive event if the timer was
                // running.
                item.IsInvalid = true;
            }
        }

        private void OnUpdateUserProfile(GE_Common.UpdateUserProfile data)
        {
            PermanentSingleton<TimeManager>.Instance.GetTime(OnCompletedSynchTime, null);
        }

        private void OnCompletedSynchTime(DateTime date, object tagObj)
        {
            LoadTimerItems(date);
            RemoveAllNoActiveItems();
        }

        private void OnUpdateServerTime(GE_Common.UpdateServerTime data)
        {
            UpdateTimeAllTimerItem(data.serverDateTime);
        }

        private void UpdateTimeAllTimerItem(DateTime serverTime)
        {
            for (int i = 0; i < _allTimerItems.Count; i++)
            {
                TimerItem item = _allTimerItems[i];
                item.UpdateState(serverTime);

                // Within this class, an item becomes invalid only when RemoveTimerItem takes it
                // out of the list, so i steps back to reach the item that shifted into this slot.
                if (item.IsInvalid)
                {
                    i--;
                }
            }

            // Expired and unavailable items are then deleted together with their profile records.
            RemoveAllNoActiveItems();
        }

        private void RemoveAllNoActiveItems()
        {
            for (int i = 0; i < _allTimerItems.Count; i++)
            {
                TimerItem item = _allTimerItems[i];

                if (item.CurState == StateItem.expired || item.CurState == StateItem.noAvaliable)
                {
                    RemoveTimerItem(item.IDItem);

                    // RemoveTimerItem takes the item out of the list, so i steps back to revisit
                    // this slot.
                    i--;
                }
            }
        }

        private void LoadTimerItems(DateTime serverTime)
        {
            // A record whose id already has an item is not duplicated; the existing item keeps its
            // old data record instead of this one.
            foreach (KeyValuePair<string, TimerItemData> item in PermanentSingleton<ProfileController>.Instance.Current.TimerItems.AllTemporaryItems)
            {
                TimerItem newItem = CreateTimerItem(item.Value);
            }

            for (int i = 0; i < _allTimerItems.Count; i++)
            {
                TimerItem item = _allTimerItems[i];
                item.UpdateState(serverTime);

                if (item.IsInvalid)
                {
                    i--;
                }
            }
        }

        private TimerItem CreateTimerItem(TimerItemData data)
        {
            TimerItem newItem = _allTimerItems.Find((val) =>
            {
                return val.IDItem.Equals(data.IDItem);
            });

            if(newItem == null)
            {
                newItem = new TimerItem();
                newItem.Init(data);
                _allTimerItems.Add(newItem);
            }

            return newItem;
        }

        /// <summary>
        /// Editor context-menu hook that adds a one-minute timer under the id "test".
        /// </summary>
        [ContextMenu("Test timer")]
        private void Test()
        {
            AddTimerItem("test", new TimeSpan(0,1,0));
        }
    }
}
