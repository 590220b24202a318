/*
 * Keeps a running server clock, synchronized by a remote time request and advanced locally each
 * frame. Init starts a sync. Update adds whole elapsed seconds, broadcasts an UpdateServerTime
 * event, resyncs every 300 seconds and saves the device time every 5 seconds. When the network or
 * the request fails, the clock falls back to device time plus a stored offset, and a device clock
 * behind the last saved time is reported and folded into that offset. GetTime callers wait in a
 * queue until the first sync, while RegisterCallback attaches TimeInvoker components for periodic
 * delivery.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using BubbleBirds5.GlobalEvents;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.Network;
using CalveVel.Helpers.XSF;
using CalveVel.Helpers.XSF.ClientModules.Time;

namespace CalveVel.Helpers.Time
{
    public class TimeManager : PermanentSingleton<TimeManager>
    {
        /// <summary>
        /// Pairs a queued GetTime callback with its tag until the first sync runs it.
        /// </summary>
        public class GetTimeDataCallback
        {
            public Action<DateTime, object> Callback;
            public object DataCallback;
        }

        private DateTime _lastSyncTime = DateTime.MinValue;
        private TimeSpan _serverDifference = new TimeSpan(0);
        private List<TimeInvoker> _invokers = new List<TimeInvoker>();

        private static readonly TimeSpan SYNC_SPAN = new TimeSpan(0, 0, 1, 0);
        /// <summary>
        /// Both keys are stored through ObscuredPrefs, so the offset and the last device time
        /// survive restarts.
        /// </summary>
        private const string KeyLocalTime = "_localTime";
        private const string KeyLocalTimeOffset = "_diffLocalTimeFromServerTime";

        [SerializeField]
        private DateTime _curServerTime;

        private bool _isSynchServerTime = false;

        /// <summary>
        /// Filled only while no sync has finished, and emptied by ReportTimeForSaveCallback.
        /// </summary>
        private List<GetTimeDataCallback> allCallbackGetTime = new List<GetTimeDataCallback>();

        /// <summary>
        /// The same event object is reused for every report instead of a new one each second.
        /// </summary>
        private GE_Common.UpdateServerTime _cachEventTime = new GE_Common.UpdateServerTime();

        /// <summary>
        /// Seconds between resyncs, counted by _timerReSynchServerTime, which ResynchServerTime
        /// resets.
        /// </summary>
        private const float TIMER_UPDATE_PERIOD = 300.0f;
        private float _synchServerTimer = 0.0f;
        private float _timerReSynchServerTime = 0f;
        private float _timeSpanSaveLocalTime = 5.0f;
        private float _timerSaveLocalTime = 0f;

        /// <summary>
        /// Blocks overlapping sync requests; every result path clears it.
        /// </summary>
        private bool _isSynchStart = false;
        private bool _serverTimeIsLate = false;

        /// <summary>
        /// Set when the component is disabled; after that, OnChangeActive reports nothing.
        /// </summary>
        private bool _isExist;
        /// <summary>
        /// Null until the first pause or focus change, so the first change is always reported.
        /// </summary>
        private bool? _activeApp =null;
        GE_Common.ChangeActiveApplication _eventActiveApplication = new GE_Common.ChangeActiveApplication();

        #region Server time
        /// <summary>
        /// Stored seconds to add to device time to get server time, positive when the server is
        /// ahead. Returns 0 when nothing is saved or the read throws.
        /// </summary>
        public double DiffLocalTimeFromServerTime
        {
            get
            {
                double res = 0;
                if (ObscuredPrefs.HasKey(KeyLocalTimeOffset))
                {
                    try
                    {
                        res = ObscuredPrefs.GetDouble(KeyLocalTimeOffset, 0); 
                    }
                    catch(Exception e)
                    {
                        Debug.LogError("!!!! Error parse saved diff sever and local time !!!! error: " + e);
                    }
                }

                return res;
            }
            // Each write saves the prefs immediately.
            private set
            {
                ObscuredPrefs.SetDouble(KeyLocalTimeOffset, value);
                ObscuredPrefs.Save();
            }
        }

        /// <summary>
        /// Removes the offset to put the running server clock in device-clock terms. Example:
        /// server 12:00:30 with an offset of 30 gives 12:00:00.
        /// </summary>
        public DateTime LocalizeSeverTime
        {
            get
            {
                return ServerTime.AddSeconds(-DiffLocalTimeFromServerTime);
            }
        }

        public DateTime ServerTime
        {
            get { return _curServerTime; } private set { _curServerTime = value; }
        }

        public bool IsSynchServerTime
        {
            get { return _isSynchServerTime; }
        }
        #endregion Server time

        #region Local time
        private DateTime LocalDeviceTime
        {
            get { return UnbiasedTime.Instance.Now(); }
        }

        /// <summary>
        /// With nothing saved, returns the current device time. An unparsable saved string logs an
        /// error and yields DateTime.MinValue, because TryParse writes its default on failure.
        /// </summary>
        private DateTime LastStoredLocalDeviceTime
        {
            get
            {
                DateTime res = LocalDeviceTime;
                if (ObscuredPrefs.HasKey(KeyLocalTime) && !DateTime.TryParse(ObscuredPrefs.GetString(KeyLocalTime), out res))
                {
                    Debug.LogError("!!!! Error parse saved local time !!!!");
                }

                return res;
            }
            set
            {
                // Written with ToString and read back with TryParse, both using the current
                // culture.
                ObscuredPrefs.SetString(KeyLocalTime, value.ToString());
                ObscuredPrefs.Save();
            }
        }
        #endregion Local time

        #region Initialize
        public override void Init()
        {
            // This only logs; Init still goes on to start a sync.
            if (UnbiasedTime.Instance == null)
            {
                Debug.LogError("Error initialize time anticheat!!!");
            }

            // Init is called from CreateSingleton, so the first sync starts when the singleton is
            // adopted.
            ResynchServerTime();

            base.Init();
        }
        #endregion Initialize

        #region Monobehaviours
        private void Update()
        {
            float deltaTime = UnityEngine.Time.deltaTime;
            _synchServerTimer += deltaTime;

            _timerReSynchServerTime += deltaTime;
            _timerSaveLocalTime += deltaTime;
            // Only whole seconds move the clock and the fraction carries over. Example: frames
            // totalling 1.3 s advance ServerTime by 1 and leave 0.3.
            int seconds = (int)_synchServerTimer;

            if (seconds >= 1)
            {
                _synchServerTimer -= seconds;

                // Before the first sync this counts up from the default DateTime.
                ServerTime = ServerTime.AddSeconds(seconds);

                ReportUpdateServerTime();
            }

            // While a sync is in flight, ResynchServerTime returns without resetting the timer, so
            // it is tried again every frame until the request ends.
            if(_timerReSynchServerTime >= TIMER_UPDATE_PERIOD)
            {
                ResynchServerTime();
            }

            if(_timerSaveLocalTime >= _timeSpanSaveLocalTime)
            {
                UpdateLocalTime();
            }
        }

        private void OnDisable()
        {
            _isExist = true;
        }

        /// <summary>
        /// Resuming triggers a resync. Pausing saves the device time, so a clock change made while
        /// away can be compared against it on the fallback path.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if(!pauseStatus)
            {
                ResynchServerTime();
            }
            else
            {
                UpdateLocalTime();
            }
            OnChangeActive(!pauseStatus);
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            OnChangeActive(hasFocus);
        }
        #endregion Monobehaviours

        #region GlobalEvents
        void OnChangeActive(bool val)
        {
            if(_isExist)
            {
                return;
            }

            // Reports only real changes. Example: focus lost and then pause, both carrying false,
            // produce one report.
            if (!_activeApp.HasValue || _activeApp.HasValue && _activeApp.GetValueOrDefault() != val)
            {
                _activeApp = val;

                _eventActiveApplication.isActive = val;
                GEvents.Report(_eventActiveApplication);
            }
        }
        #endregion GlobalEvents

        #region Calculate server date
        /// <summary>
        /// Emits at most countValue non-zero units, largest first. Zero units are skipped without
        /// using up the count. Example: 90061 s with the default 2 gives "1d 1h " with the trailing
        /// space, and 0 s gives an empty string.
        /// </summary>
        public static string GetStringTimer(double timerInSeconds, int countValue = 2)
        {
            TimeSpan time = TimeSpan.FromSeconds(timerInSeconds);

            string res = string.Empty;
            int count = countValue;

            if (time.Days > 0 && count > 0)
            {
                res += time.Days + "d ";
                --count;
            }

            if (time.Hours > 0 && count > 0)
            {
                res += time.Hours + "h ";
                --count;
            }

            if (time.Minutes > 0 && count > 0)
            {
                res += time.Minutes + "m ";
                --count;
            }

            if (time.Seconds > 0 && count > 0)
            {
                res += time.Seconds + "s ";
                --count;
            }
            return res;
        }

        /// <summary>
        /// Total hours fold days into hours, and every part is padded to two digits. Minutes and
        /// seconds always print, since their checks are &gt;= 0. Example: 90061 s gives "25:01:01",
        /// while 59 s gives "00:59" because a zero hour is left out.
        /// </summary>
        public static string GetHourTimer(double timerInSeconds, int countValue = 3)
        {
            TimeSpan time = TimeSpan.FromSeconds(timerInSeconds);

            string res = string.Empty;
            int count = countValue;

            int totalHour = (int)time.TotalHours;
            if (totalHour > 0 && count > 0)
            {
                res += string.Format("{0:00}",totalHour);
                --count;
                if (count > 0)
                {
                    res += ":";
                }
            }

            if (time.Minutes >= 0 && count > 0)
            {
                res += string.Format("{0:00}", time.Minutes);
                --count;
                if (count > 0)
                {
                    res += ":";
                }
            }

            if (time.Seconds >= 0 && count > 0)
            {
                res += string.Format("{0:00}", time.Seconds);
                --count;
            }
            return res;
        }

        /// <summary>
        /// Before the first sync the callback is queued, one entry per delegate holding its latest
        /// tag. After the sync it is called at once with the current ServerTime.
        /// </summary>
        public void GetTime(Action<DateTime, object> callback, object tagObj = null)
        {
            if (IsSynchServerTime == false)
            {
                // Delegate equality matches the same method on the same target, so queuing again
                // replaces the tag instead of adding a second entry.
                GetTimeDataCallback findCallback = allCallbackGetTime.Find(val => val.Callback.Equals(callback));
                if (findCallback == null)
                {
                    allCallbackGetTime.Add(new GetTimeDataCallback { Callback = callback, DataCallback = tagObj });
                }
                else
                {
                    findCallback.DataCallback = tagObj;
                }
            }
            else
            {
                if (callback != null)
                {
                    callback.Invoke(ServerTime, tagObj);
                }
            }
        }

        /// <summary>
        /// Adds the span's ticks to the running clock, so a one-hour span gives ServerTime plus one
        /// hour. The result does not keep ServerTime's Kind.
        /// </summary>
        public DateTime GetOffsetDateFromNowServer(TimeSpan timer)
        {
            DateTime date = new DateTime(ServerTime.Ticks + timer.Ticks);
            return date;
        }
        #endregion Calculate server date

        #region Synchronize server time
        private void ResynchServerTime()
        {
            if (_isSynchStart == true)
            {
                return;
            }

            // Cancels a pending 30-second retry so it does not fire on top of this sync.
            CancelInvoke("ResynchServerTime");
            _isSynchStart = true;
            _timerReSynchServerTime = 0f;

            // With no network, the clock falls back to device time and no retry is scheduled. A
            // failed request also falls back, and retries after 30 seconds.
            PermanentSingleton<XSFNetworkManager>.Instance.CheckNetworkState((isNetworkAvailable, dataObj) =>
            {
                if (isNetworkAvailable)
                {
                    PermanentSingleton<XSFHttpManager>.Instance.GetXsfServer().RunTimeRequest
                    (
                        (success) =>
                        {
                            _isSynchStart = false;
                            OnSynchServerTime(success.ServerTime);
                        },
                        (error) =>
                        {
                            _isSynchStart = false;
                            OnSynchServerTime(LocalDeviceTime, false);
                            Invoke("ResynchServerTime", 30);
                        }
                    );
                }
                else
                {
                    _isSynchStart = false;
                    OnSynchServerTime(LocalDeviceTime, false);
                }
            });
        }

        private void OnSynchServerTime(DateTime serverTime, bool isServerTime = true)
        {
            // Any outcome, fallback included, marks the clock synced and so releases queued
            // GetTime callbacks.
            _isSynchServerTime = true;

            _synchServerTimer = 0.0f;

            if (isServerTime)
            {
                // Only a real server time rewrites the stored offset.
                DiffLocalTimeFromServerTime = GetDiffLocalTimeFromServerTime(serverTime);
            }
            else
            {
                // On fallback, a device time later than the last saved one just gets the stored
                // offset added. An earlier one is reported to AnalyticsController, and the
                // backward jump is first added to the offset. Example: saved 10:00 and device now
                // 09:50 adds 600 s, so the result is 10:00 plus the old offset.
                if (serverTime > LastStoredLocalDeviceTime)
                {
                    serverTime = serverTime.AddSeconds(DiffLocalTimeFromServerTime);
                }
                else
                {
                    PermanentSingleton<global::Controller.AnalyticsController>.Instance.LogDetectHackTime(serverTime, LastStoredLocalDeviceTime);
                    double offset = (LastStoredLocalDeviceTime - serverTime).TotalSeconds;

                    DiffLocalTimeFromServerTime += offset;
                    serverTime = serverTime.AddSeconds(DiffLocalTimeFromServerTime);
                }
            }

            OnEndSynchServerTime(serverTime);
        }

        /// <summary>
        /// Equals server time minus device time in seconds, positive when the server is ahead. Each
        /// branch reads the device clock again.
        /// </summary>
        private double GetDiffLocalTimeFromServerTime(DateTime serverTime)
        {
            if (serverTime > LocalDeviceTime)
            {
                var span = serverTime - LocalDeviceTime;
                return span.TotalSeconds;
            }
            else
            {
                return -(LocalDeviceTime - serverTime).TotalSeconds;
            }
        }

        private void OnEndSynchServerTime(DateTime serverTime)
        {
            // The clock is set first, so the saved baseline, the queued callbacks and the event
            // all see the new value.
            ServerTime = serverTime;

            UpdateLocalTime();
            ReportTimeForSaveCallback(ServerTime);
            ReportUpdateServerTime();
        }

        private void UpdateLocalTime()
        {
            LastStoredLocalDeviceTime = LocalDeviceTime;
            _timerSaveLocalTime = 0f;
        }
        #endregion Synchronize server time

        #region GlobalEvents
        private void ReportUpdateServerTime()
        {
            _cachEventTime.serverDateTime = ServerTime;

            GEvents.Report(_cachEventTime);
        }

        /// <summary>
        /// Calls each queued callback once with the synced time, then empties the queue. The shown
        /// code never clears the synced flag, so later GetTime calls are answered directly.
        /// </summary>
        private void ReportTimeForSaveCallback(DateTime date)
        {
            foreach (var callback in allCallbackGetTime)
            {
                if (callback.Callback != null)
                {
                    callback.Callback.Invoke(date, callback.DataCallback);
                }
            }
            allCallbackGetTime.Clear();
        }
        #endregion GlobalEvents

        #region Time callbacks
        /// <summary>
        /// One TimeInvoker component per delegate, matched with ==. Registering the same delegate
        /// again restarts its loop with the new span and tag instead of adding another invoker.
        /// </summary>
        public void RegisterCallback(Action<DateTime, object> callback, TimeSpan span, object tagObj = null)
        {
            var foundInvoker = _invokers.Find(x => x.Callback == callback);
            if (foundInvoker != null)
            {
                foundInvoker.Stop();
                foundInvoker.Init(callback, span, tagObj);
                foundInvoker.Play();
            }
            else
            {
                foundInvoker = gameObject.AddComponent<TimeInvoker>();
                foundInvoker.Init(callback, span, tagObj);
                foundInvoker.Play();
                _invokers.Add(foundInvoker);
            }
        }

        /// <summary>
        /// Destroys only the TimeInvoker component, not the GameObject; a delegate that was never
        /// registered is ignored.
        /// </summary>
        public void UnRegisterCallback(Action<DateTime, object> callback)
        {
            var foundInvoker = _invokers.Find(x => x.Callback == callback);
            if (foundInvoker != null)
            {
                foundInvoker.Stop();
                _invokers.Remove(foundInvoker);
                Destroy(foundInvoker);
            }
        }

        /// <summary>
        /// Stops and destroys every invoker before the base Dispose destroys the GameObject.
        /// </summary>
        public override void Dispose()
        {
            for (int i = 0, cnt = _invokers.Count; i < cnt; ++i)
            {
                _invokers[i].Stop();
                Destroy(_invokers[i]);
            }

            base.Dispose();
        }
        #endregion Time callbacks
    }
}
