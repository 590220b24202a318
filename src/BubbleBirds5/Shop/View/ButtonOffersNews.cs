/*
 * Button with a countdown label for a timed item. The label shows the item's remaining time when
 * the timer is set, when the button is enabled, and on each server time update while the item is
 * active. The button listens to that event only while enabled. RemoveTimer unsubscribes and hides
 * the label.
 */
using System;
using BubbleBirds5.Controller;
using BubbleBirds5.Events;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Offers.Logic;
using BubbleBirds5.TemporaryItems.Logic;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.Time;

namespace BubbleBirds5.Shop.View
{
    public class ButtonOffersNews : MonoBehaviour
    {
        [SerializeField] private UILabel _lbTimer;
        
        [SerializeField] private GameObject _lbTimerObject;

        [SerializeField] private UIButton _btnStarterPack;

        private ITemporaryItem _timer;
        
        /// <summary>
        /// The setter toggles the label object only when the value actually changes.
        /// </summary>
        private bool IsActiveObjTimer
        {
            get { return _lbTimerObject.activeSelf; }
            set
            {
                if (IsActiveObjTimer != value)
                {
                    NGUITools.SetActive(_lbTimerObject, value);
                }
            }
        }
        
        /// <summary>
        /// A null timer is stored, logged and then skipped by later updates. An inactive timer
        /// leaves the label as it was.
        /// </summary>
        public void SetTimer(ITemporaryItem timer)
        {
            _timer = timer;
            if (_timer == null)
            {
                Debug.LogError("Error SetTimer!! Timer is null!");
                return;
            }

            if (timer.IsActive)
            {
                SetTime(_timer.RemainTime);
            }
        }

        public void RemoveTimer()
        {
            // _timer is kept, so enabling the button again re-subscribes and shows the time if the
            // item is still active.
            GEvents.RemoveListener<GE_Common.UpdateServerTime>(OnUpdateTime);
            IsActiveObjTimer = false;
        }

        public void SetActive(bool val)
        {
            NGUITools.SetActive(gameObject, val);
        }

        public void SetClickCallback(EventDelegate callback)
        {
            // Replaces any earlier click handler.
            _btnStarterPack.onClick.Clear();
            _btnStarterPack.onClick.Add(callback);
        }
        
        private void OnEnable()
        {
            GEvents.AddListener<GE_Common.UpdateServerTime>(OnUpdateTime);
            
            if (_timer != null && _timer.IsActive)
            {
                SetTime(_timer.RemainTime);
            }
        }

        private void OnDisable()
        {
            GEvents.RemoveListener<GE_Common.UpdateServerTime>(OnUpdateTime);
        }
        
        private void OnUpdateTime(GE_Common.UpdateServerTime data)
        {
            if (_timer != null && _timer.IsActive)
            {
                SetTime(_timer.RemainTime);
            }
        }

        private void SetTime(TimeSpan time)
        {
            IsActiveObjTimer = true;
            // Shows the label and formats the total remaining seconds through
            // TimeManager.GetHourTimer.
            _lbTimer.text = TimeManager.GetHourTimer(time.TotalSeconds,3);
        }
    }
}
