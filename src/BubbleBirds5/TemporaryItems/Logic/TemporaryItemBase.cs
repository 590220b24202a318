/*
 * Mirrors the timer that TimerItemsController holds under the same id, exposing whether it is
 * active and how long remains. Initialize stores the id, listens for timer activation and Facebook
 * connection events, and sets IsActive from whether a timer exists for the id. Each change of
 * IsActive is broadcast as a ChangeStateActiveItem event through the overridable OnActivation and
 * OnDeactivation hooks. AddTimer forwards to the timer controller and rechecks activity once the
 * timer is in place; Stop and Remove drop the timer.
 */
using System;
using BubbleBirds5.Events;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.TimerItems.Logic;
using UniRx;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.TemporaryItems.Logic
{
    public class TemporaryItemBase : ITemporaryItem
    {
        public string Id
        {
            get { return _id; }
        }

        public bool IsActive
        {
            get { return _isActive; }
            private set
            {
                // Only a real change runs the hooks, so setting the same value twice raises no
                // event.
                if (_isActive != value)
                {
                    if (_enableLog)
                    {
                        Debug.LogFormat("TemporaryItem {0} IsActive {1}", Id, value);
                    }

                    _isActive = value;
                    if (_isActive)
                    {
                        OnActivation();
                    }
                    else
                    {
                        OnDeactivation();
                    }
                }
            }
        }

        public TimeSpan RemainTime
        {
            get
            {
                // The timer is fetched lazily while active; once cached, the same object is read
                // until CheckActiveTimer fetches it again.
                if (_cachTimer == null && IsActive)
                {
                    CacheTimer();
                }

                if (_cachTimer != null)
                {
                    return _cachTimer.RemaingTime;
                }

                // Zero when nothing is cached and the item is inactive.
                return TimeSpan.Zero;
            }
        }

        private string _id = string.Empty;
        private bool _isActive;
        private TimerItem _cachTimer;
        private bool _enableLog;

        public void AddTimer(TimeSpan timer, Action onCompleteAdd)
        {
            // The wrapper refreshes IsActive from the controller before the caller's callback
            // runs; the controller calls it only after server time has been fetched and the timer
            // updated.
            Action actionFunc = () =>
            {
                CheckActiveTimer();

                if (onCompleteAdd != null)
                {
                    onCompleteAdd();
                }
            };

            // If a timer exists for this id, the controller extends its expiry; otherwise it
            // creates one that expires this long after server now.
            PermanentSingleton<TimerItemsController>.Instance.AddTimerItem(_id, timer, actionFunc);
        }

        public void AddTimer(TimeSpan timer)
        {
            AddTimer(timer, null);
        }

        public void Initialize(string id)
        {
            _id = id;

            GEvents.AddListener<GE_TimerItem.ActiveItem>(OnChangeActiveTimer);
            GEvents.AddListener<GE_Common.ConnectToFacebook>(OnConnectToFB);

            // If the controller holds no timer for the id yet, IsActive starts false and is set
            // later by an ActiveItem event or another check.
            CheckActiveTimer();
        }

        public void Remove()
        {
            if (_enableLog)
            {
                Debug.LogFormat("Remove offer timer {0}", Id);
            }
            GEvents.RemoveListener<GE_Common.ConnectToFacebook>(OnConnectToFB);
            GEvents.RemoveListener<GE_TimerItem.ActiveItem>(OnChangeActiveTimer);

            Stop();
        }

        public void Stop()
        {
            // Setting IsActive first raises the deactivation event before the timer and its
            // profile record are removed.
            IsActive = false;
            PermanentSingleton<TimerItemsController>.Instance.RemoveTimerItem(_id);
        }

        protected virtual void OnActivation()
        {
            GE_TemporaryItem.ChangeStateActiveItem data = new GE_TemporaryItem.ChangeStateActiveItem();
            data.item = this;
            data.isActive = true;
            GEvents.Report(data, this);
        }

        protected virtual void OnDeactivation()
        {
            GE_TemporaryItem.ChangeStateActiveItem data = new GE_TemporaryItem.ChangeStateActiveItem();
            data.item = this;
            data.isActive = false;
            GEvents.Report(data, this);
        }

        private TimerItem GetTimer()
        {
            return PermanentSingleton<TimerItemsController>.Instance.GetTimerItem(_id);
        }

        private void OnChangeActiveTimer(GE_TimerItem.ActiveItem data)
        {
            if (_enableLog)
            {
                Debug.LogFormat("OnChangeActiveTimer {0} : {1}", data.id, data.isActive);
            }
            // ActiveItem events are broadcast for every timer, so only events carrying this id
            // apply.
            if (data.id.Equals(Id))
            {
                IsActive = data.isActive;
            }
        }

        private void OnConnectToFB(GE_Common.ConnectToFacebook data)
        {
            // The timer is looked up again after a Facebook connection.
            CheckActiveTimer();
        }

        private void CacheTimer()
        {
            _cachTimer = GetTimer();
        }

        private void CheckActiveTimer()
        {
            CacheTimer();
            // Active means only that a timer object exists for the id, whatever its state.
            IsActive = _cachTimer != null;
        }
    }
}
