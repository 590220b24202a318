/*
 * Turns application pause, resume and tick notifications into session start and end events, and
 * keeps the session state in UMDStorage so it survives a restart. Start runs the first check.
 * Resuming runs the same check, pausing records a provisional end time, and each tick stores the
 * current time. CheckSessionStart compares the stored start, end and tick against the timeout in
 * seconds. It then either continues the stored session, or raises SessionEnded for the old session
 * and SessionStarted for a new one. All checks run under one static lock.
 */
using System;
using Assets.SyleLin.Engine.DebugTools;
using Assets.SyleLin.Infrastructure;
using Assets.SyleLin.Tools;

namespace Assets.SyleLin.Infrastructure
{
    internal class UMDSessionTimeoutControl
    {
        private readonly UMDOptions _options;
        private readonly Engine.Interfaces.IStorage _storage;
        /// <summary>
        /// Initialized with an empty delegate so Invoke needs no null check, and subscribers attach
        /// with +=. The payload is the new session's start time.
        /// </summary>
        public EventHandler<EventArgs<double>> SessionStarted = delegate { };
        /// <summary>
        /// Raised before the stored state is cleared. It carries the ended session's end time,
        /// duration, reason and the options saved with it.
        /// </summary>
        public EventHandler<EventArgs<UMDSessionEndParams>> SessionEnded = delegate { };

        /// <summary>
        /// Subscribes to pause and tick notifications right away, but no session check happens
        /// until Start is called.
        /// </summary>
        public UMDSessionTimeoutControl(UMDOptions options)
        {
            _options = options;
            _storage = UMDStorage.Instance;
            
            UMDUpdateManager.Instance.ApplicationPause += Instance_ApplicationPause;
            UMDUpdateManager.Instance.ApplicationTick += Instance_ApplicationTick;

            var log = string.Format("UMD Session timeout is set to {0} seconds.", _options.SessionTimeout);
            UMDLogger.Log(log);
        }

        /// <summary>
        /// Runs the start check for this launch, so a session left in storage by an earlier run is
        /// either ended or continued here.
        /// </summary>
        public void Start()
        {
            Instance_ApplicationStart();
        }

        private void Instance_ApplicationStart()
        {
            CheckSessionStart(_options);
        }

        /// <summary>
        /// True means the app is pausing, which records a provisional end. False means it resumed,
        /// which decides whether that end stands.
        /// </summary>
        private void Instance_ApplicationPause(object sender, EventArgs<bool> e)
        {
            var isPaused = e.Value;

            if (isPaused)
            {
                CheckSessionEnd(_options);
            }
            else
            {
                CheckSessionStart(_options);
            }
        }

        /// <summary>
        /// Stores the current time on every tick without taking SessionLock, so a run that stops
        /// without pausing can be measured up to its last tick.
        /// </summary>
        private void Instance_ApplicationTick(object sender, EventArgs e)
        {
            var timestamp = UMDTools.FromUnixEra(DateTime.UtcNow).TotalSeconds;
            _storage.SaveSessionTick(timestamp);
        }

        #region Routines

        /// <summary>
        /// Static, so every instance serializes its start and end checks against the same stored
        /// state.
        /// </summary>
        private static readonly object SessionLock = new object();

        private void CheckSessionStart(UMDOptions options)
        {
            lock (SessionLock)
            {
                var timeout = options.SessionTimeout;
                var timestamp = UMDTools.FromUnixEra(DateTime.UtcNow).TotalSeconds;
                // Either read may return NaN. The clear paths write NaN, and UMDStorage returns
                // NaN for an unset key.
                var lastSessionEnd = _storage.GetSessionEndTimestamp();
                var lastSessionStart = _storage.GetSessionStartTimestamp();

                // A stored end time comes from CheckSessionEnd, which writes it when the app
                // pauses.
                if (UMDTools.IsDoubleDefined(lastSessionEnd))
                {
                    // A resume within the timeout keeps the session and clears the stored end time,
                    // so ticks describe it again. Example with timeout 30 and end 1000:
                    // resuming at 1020 keeps the session. Resuming at 1040 reports an end at 1000
                    // and starts a new session at 1040.
                    if (timestamp - lastSessionEnd > timeout)
                    {
                        // The options come from the JSON saved at pause time, so the ended session
                        // reports the options it had then.
                        var json = _storage.GetSessionEndProperties();
                        var prevOptions = UnityEngine.JsonUtility.FromJson<UMDOptionsSerializable>(json);
                        // Duration runs from the start to the pause. For example, a start at 900
                        // and an end at 1000 give 100 seconds.
                        var duration = lastSessionEnd - lastSessionStart;
            
                        var p = new UMDSessionEndParams(lastSessionEnd, duration, UMDSessionTimeoutReason.Timeout, prevOptions);
                        ProceedSessionEnd(p);
                        ProceedSessionStart(timestamp, options);
                    }
                    else
                    {
                        // Clearing the end and refreshing the tick continue the same session and
                        // keep its start time.
                        _storage.SaveSessionEnd(double.NaN, null);
                        _storage.SaveSessionTick(timestamp);
                    }
                }
                else
                {
                    // With neither a start nor an end stored, as on a first launch, a session
                    // simply starts.
                    if (!UMDTools.IsDoubleDefined(lastSessionStart))
                    {
                        ProceedSessionStart(timestamp, options);
                        return;
                    }

                    // A start without an end means the previous run stopped without pausing. The
                    // gap is measured from the start, not from the tick. Within the timeout
                    // nothing changes and the session continues.
                    if (timestamp - lastSessionStart > timeout)
                    {
                        // Example with timeout 30: a start at 1000, a last tick at 1010 and now at
                        // 1050 give 50 > 30. The old session ends at 1010 with duration 10, and a
                        // new one starts at 1050. With no tick stored, the end falls back to the
                        // start and the duration is 0.
                        var tick = _storage.GetSessionTick();

                        if (!UMDTools.IsDoubleDefined(tick))
                        {
                            tick = lastSessionStart;
                        }
            
                        var duration = tick - lastSessionStart;
                        // The options come from the start record, since no end record exists in
                        // this branch.
                        var json = _storage.GetSessionStartProperties();
                        var prevOptions = UnityEngine.JsonUtility.FromJson<UMDOptionsSerializable>(json);
            
                        var p = new UMDSessionEndParams(tick, duration, UMDSessionTimeoutReason.UnexpectedAppExit, prevOptions);
                        ProceedSessionEnd(p);
                        
                        ProceedSessionStart(timestamp, options);
                    }
                }
            }
        }

        private void CheckSessionEnd(UMDOptions options)
        {
            lock (SessionLock)
            {
                var date = DateTime.UtcNow;
                var timestamp = UMDTools.FromUnixEra(date).TotalSeconds;
                // options is passed both as the package options and as the base parameters.
                var p = new UMDOptionsSerializable(options, options);
                var json = p.ToJson();
            
                // Clearing the tick leaves the end time as the only marker while paused. A resume
                // within the timeout stores a fresh tick.
                _storage.SaveSessionTick(double.NaN);
                _storage.SaveSessionEnd(timestamp, json);
            }
        }

        /// <summary>
        /// Writes the new start, clears any end and seeds the tick with the start time before
        /// notifying subscribers, so handlers already see the new state.
        /// </summary>
        private void ProceedSessionStart(double timestamp, UMDOptions options)
        {
            var p = new UMDOptionsSerializable(options, options);
            var json = p.ToJson();
            _storage.SaveSessionStart(timestamp, json);
            _storage.SaveSessionEnd(double.NaN, null);
            _storage.SaveSessionTick(timestamp);

            SessionStarted.Invoke(this, new EventArgs<double>(timestamp));
        }

        /// <summary>
        /// Raises SessionEnded first and then clears all three values. Callers in this class start
        /// a new session immediately afterwards, which rewrites them.
        /// </summary>
        private void ProceedSessionEnd(UMDSessionEndParams sessionEndParams)
        {
            SessionEnded.Invoke(this, new EventArgs<UMDSessionEndParams>(sessionEndParams));
            _storage.SaveSessionStart(double.NaN, null);
            _storage.SaveSessionEnd(double.NaN, null);
            _storage.SaveSessionTick(double.NaN);
        }

        #endregion
    }
}
