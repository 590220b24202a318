/*
 * Repeatedly asks TimeManager for the time at a fixed interval and hands it to a stored callback
 * along with a tag object. Init must come before Play, because the loop reads the interval,
 * callback and tag set there. Play restarts any loop already running, and Stop halts it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace CalveVel.Helpers.Time
{
    public class TimeInvoker : MonoBehaviour
    {
        public Action<DateTime, object> Callback
        {
            get { return _callback; }
        }

        private Action<DateTime, object> _callback;
        private TimeSpan _updateTimeSpan;
        private object _tagObj;
        private Coroutine _curCoroutine;

        public TimeInvoker()
        {
        }

        public void Init(Action<DateTime, object> callback, TimeSpan updateTimeSpan, object tagObj = null)
        {
            _callback = callback;
            _updateTimeSpan = updateTimeSpan;
            _tagObj = tagObj;
        }

        public void Play()
        {
            if(_curCoroutine != null)
            {
                StopCoroutine(_curCoroutine);
            }
            
            _curCoroutine = StartCoroutine(UpdatingTime());
        }
        public void Stop()
        {
            if (_curCoroutine != null)
            {
                StopCoroutine(_curCoroutine);
            }
        }

        private IEnumerator UpdatingTime()
		{
            while (true)
            {
                // The wait comes first, so the first call happens one interval after Play; with a
                // 30-second span, the first report comes at 30 s. WaitForSeconds follows
                // Time.timeScale, and the loop ends only through Stop or destruction of the
                // component.
                yield return new WaitForSeconds((float)_updateTimeSpan.TotalSeconds);
                // Before the first sync, GetTime queues the callback instead of calling it, and
                // each tick replaces the queued tag.
                PermanentSingleton<TimeManager>.Instance.GetTime(_callback, _tagObj);
            }
		}
	}
}
