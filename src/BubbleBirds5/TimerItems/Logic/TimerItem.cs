/*
 * Runtime state of one saved timer, backed by a TimerItemData record that holds its id and expiry.
 * UpdateState classifies the timer against a server time as unavailable, expired or waiting and
 * updates the remaining time. On each state change it broadcasts an ActiveItem event, active only
 * for waiting. IsInvalid marks a timer its controller has dropped; setting it on a running timer
 * broadcasts a stop.
 */
using System;
using UniRx;
using UnityEngine;
using CalveVel.Profile;
using BubbleBirds5.Controller.Permanents;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.GlobalEvents;

namespace BubbleBirds5.TimerItems.Logic
{
    [Serializable]
    public class TimerItem
    {
        public bool IsInvalid
        {
            get
            {
                return _isInvalid;
            }
            set
            {
                if(_isInvalid != value)
                {
                    _isInvalid = value;

                    // Invalidating a running timer broadcasts inactive once; StopTimerItem clears
                    // isActived, so a repeat set sends nothing more.
                    if(_isInvalid && isActived)
                    {
                        StopTimerItem();
                    }
                }
            }
        }

        public string IDItem
        {
            get
            {
                return _data.IDItem;
            }
        }

        public TimeSpan RemaingTime
        {
            get
            {
                return _remaingTime;
            }
        }

        public StateItem CurState
        {
            get
            {
                return _curState;
            }
            set
            {
                _curState = value;
                if (_enableLog)
                {
                    Debug.LogFormat("Change state timer {0} : {1}", IDItem, _curState);
                }
            }
        }

        public DateTime ExpiredTime
        {
            get 
            { 
                return _data.ExpireTime; 
            }
            set
            {
                _data.ExpireTime = value;
            }
        }

        private TimerItemData _data;
        private TimeSpan _remaingTime;
        private StateItem _curState;
        private bool isActived = false;
        private bool _isInvalid = false;
        private bool _enableLog = false;

        public TimerItem()
        {
        }

        public void Init(TimerItemData data)
        {
            _data = data;
        }

        public void UpdateState(DateTime serverTime)
        {
            StateItem newState = GetCurrentState(serverTime);
            // In an unchanged state only a waiting timer recomputes its remaining time, and no
            // event is raised. Example: expiry 12:05:00 with server 12:04:30 gives 30 seconds.
            if(CurState == newState)
            {
                switch(CurState)
                {
                    case StateItem.waiting:
                        {
                            _remaingTime = _data.ExpireTime.Subtract(serverTime);
                        }
                        break;
                }
            }
            else
            {
                // A state change raises exactly one ActiveItem event: stop for unavailable or
                // expired, start for waiting.
                CurState = newState;

                switch (CurState)
                {
                    case StateItem.noAvaliable:
                        {
                            _remaingTime = new TimeSpan(0);
                            StopTimerItem();
                        }
                        break;

                    case StateItem.expired:
                        {
                            _remaingTime = new TimeSpan(0);
                            StopTimerItem();
                        }
                        break;

                    case StateItem.waiting:
                        {
                            _remaingTime = _data.ExpireTime.Subtract(serverTime);
                            StartTimerItem();
                        }
                        break;
                }
            }
        }

        private StateItem GetCurrentState(DateTime serverTime)
        {
            // Availability is checked before expiry, so an unavailable item reports noAvaliable
            // even after its time has passed.
            if (!IsAvaliable(IDItem))
            {
                return StateItem.noAvaliable;
            }
            else if (IsExpiredTime(serverTime))
            {
                return StateItem.expired;
            }

            return StateItem.waiting;
        }

        private void StartTimerItem()
        {
            isActived = true;
            // Starting clears invalidation; the setter does nothing beyond that when going to
            // false.
            IsInvalid = false;

            GE_TimerItem.ActiveItem data = new GE_TimerItem.ActiveItem();
            data.id = IDItem;
            data.isActive = true;
            GEvents.Report(data, null);
        }

        private void StopTimerItem()
        {
            if (_enableLog)
            {
                Debug.LogFormat("StopTimerItem {0}", IDItem);
            }

            isActived = false;

            GE_TimerItem.ActiveItem data = new GE_TimerItem.ActiveItem();
            data.id = IDItem;
            data.isActive = false;
            GEvents.Report(data, null);
        }

        private bool IsAvaliable(string idCheckItem)
        {
            // Available unless the id is a permanent that has been purchased; an id that is not a
            // permanent is always available.
            return !PermanentSingleton<PermanentController>.Instance.IsPermanent(idCheckItem) || !PermanentSingleton<PermanentController>.Instance.IsPurchase(idCheckItem);
        }

        private bool IsExpiredTime(DateTime serverTime)
        {
            // Expiry is inclusive: a server time equal to ExpireTime counts as expired.
            return serverTime >= _data.ExpireTime;
        }
    }
}
