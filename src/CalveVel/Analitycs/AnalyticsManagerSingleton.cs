/*
 * Registers at most one analytics wrapper per AnalyticsType and forwards calls to them, gated by a
 * running flag. Wrappers added before Run are only stored, and Run starts all of them. A wrapper
 * added after Run is started at once. While running, the Unity pause and quit messages are passed
 * on to every wrapper. Quit stops the sessions and clears the flag, after which event calls are
 * dropped again.
 */
using System;
using System.Collections.Generic;
using CalveVel.Helpers.Singleton;
using CalveVel.Users;

namespace CalveVel.Analitycs
{
    /// <summary>
    /// Holds the analytics wrappers by AnalyticsType. Run initialises them and starts their
    /// sessions; events sent before Run, or to a type with no wrapper, are dropped.
    /// </summary>
    public class AnalyticsManager : PermanentSingleton<AnalyticsManager>, IAnalyticsManager
    {
        /// <summary>
        /// Each type maps to one wrapper, so adding a second wrapper for the same type replaces the
        /// first.
        /// </summary>
        private readonly Dictionary<AnalyticsType, IAnalyticsWrapper> _wrappers = new Dictionary<AnalyticsType, IAnalyticsWrapper>();
        private bool _isRunning;
        /// <summary>
        /// This holds the construction time until Run resets it, so GetSessionStarted called before
        /// Run returns when the manager was created.
        /// </summary>
        private DateTime _sessionStarted = DateTime.Now;

        public void AddWrapper(IAnalyticsWrapper manager, AnalyticsType aType)
        {
            _wrappers[aType] = manager;

            // A wrapper added after Run would otherwise never be initialised, because Run has
            // already gone through the dictionary.
            if (_isRunning)
            {
                StartWrapper(manager);
            }
        }

        public IAnalyticsWrapper GetWrapper(AnalyticsType aType)
        {
            IAnalyticsWrapper wrapper;
            // TryGetValue leaves the wrapper null for an unregistered type, and callers check for
            // that null.
            _wrappers.TryGetValue(aType, out wrapper);
            return wrapper;
        }

        public void Run()
        {
            // A repeated Run returns here, so no wrapper is initialised or started twice.
            if (_isRunning)
            {
                return;
            }

            _isRunning = true;
            _sessionStarted = DateTime.Now;

            foreach (var wrapper in _wrappers.Values)
            {
                StartWrapper(wrapper);
            }
        }

        public DateTime GetSessionStarted()
        {
            return _sessionStarted;
        }

        public void SetUniqueId(string uid)
        {
            // This call is not gated by the running flag, so the id can be set on wrappers before
            // Run.
            foreach (var wrapper in _wrappers.Values)
            {
                wrapper.SetUniqueId(uid);
            }
        }

        public void LogUserInfo(UserInfo info)
        {
            if (!_isRunning)
            {
                return;
            }

            foreach (var wrapper in _wrappers.Values)
            {
                wrapper.LogUserInfo(info);
            }
        }

        public void UpdateInfinarioAttributes(Dictionary<string, object> parameters)
        {
            // Only the wrapper registered as Infinario receives these attributes.
            var wrapper = GetWrapper(AnalyticsType.Infinario);
            if (_isRunning && wrapper != null)
            {
                wrapper.Update(parameters);
            }
        }

        public void SendEvent(string eventId, Dictionary<string, object> eventParams, AnalyticsType aType)
        {
            var wrapper = GetWrapper(aType);
            if (_isRunning && wrapper != null)
            {
                wrapper.LogEvent(eventId, eventParams);
            }
        }

        public void BroadcastEvent(string eventId, Dictionary<string, object> eventParams)
        {
            if (!_isRunning)
            {
                return;
            }

            foreach (var wrapper in _wrappers.Values)
            {
                wrapper.LogEvent(eventId, eventParams);
            }
        }

        private void StartWrapper(IAnalyticsWrapper wrapper)
        {
            // The wrapper is initialised first, then given the version and device details, and
            // only after that is its session started.
            wrapper.Init();
            wrapper.LogApplicationVersion(BundleConsts.BUNDLE_VERSION);
            wrapper.LogDeviceInfo(DeviceInfo.Current);
            wrapper.StartSession();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (!_isRunning)
            {
                return;
            }

            foreach (var wrapper in _wrappers.Values)
            {
                // Unity sends pauseStatus true when the app is paused and false when it resumes.
                wrapper.PauseSession(pauseStatus);
            }
        }

        private void OnApplicationQuit()
        {
            if (!_isRunning)
            {
                return;
            }

            foreach (var wrapper in _wrappers.Values)
            {
                wrapper.StopSession();
            }
            // Clearing the flag drops any later events and lets a new Run start the wrappers
            // again.
            _isRunning = false;
        }
    }
}
