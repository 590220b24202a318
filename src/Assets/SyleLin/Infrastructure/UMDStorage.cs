/*
 * Implements session storage on Unity PlayerPrefs, with one string key per value, behind a lazily
 * created shared instance. Timestamps are written as invariant-culture text and parsed back the
 * same way, so the decimal point survives any device locale. NaN round-trips as text as well, and
 * an unset or empty key reads back as NaN. Each save is followed by PlayerPrefs.Save, so values
 * written just before the process dies are still there on the next launch.
 */
using System.Globalization;
using Assets.SyleLin.Engine.Const;
using Assets.SyleLin.Engine.Interfaces;
using UnityEngine;

namespace Assets.SyleLin.Infrastructure
{
    public class UMDStorage : Engine.Interfaces.IStorage
    {
        private static Engine.Interfaces.IStorage _instance;
        private static readonly object InstanceLock = new object();

        /// <summary>
        /// Created on first access and returned from then on.
        /// </summary>
        public static Engine.Interfaces.IStorage Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }
                
                lock (InstanceLock)
                {
                    _instance = new UMDStorage();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Serializes every read and write on this instance, so the key updates and flush of one
        /// call do not interleave with another.
        /// </summary>
        private readonly object _lock = new object();
        
        #region Session Start

        public void SaveSessionStart(double timestamp, string properties)
        {
            lock (_lock)
            {
                PlayerPrefs.SetString(UMDConstant.SessionStartTimestamp, timestamp.ToString(CultureInfo.InvariantCulture));
                PlayerPrefs.SetString(UMDConstant.SessionStartProperties, properties);
                PlayerPrefs.Save();
            }
        }

        public double GetSessionStartTimestamp()
        {
            lock (_lock)
            {
                var v = PlayerPrefs.GetString(UMDConstant.SessionStartTimestamp);
                // For example, a stored "1712.5" parses to 1712.5, and "NaN", written when the
                // value is cleared, parses back to NaN.
                return !string.IsNullOrEmpty(v) ? double.Parse(v, CultureInfo.InvariantCulture) : double.NaN;
            }
        }

        public string GetSessionStartProperties()
        {
            lock (_lock)
            {
                // Returns the stored JSON unchanged. An unset key yields an empty string.
                var v = PlayerPrefs.GetString(UMDConstant.SessionStartProperties);
                return v;
            }
        }

        #endregion

        #region Session End
        
        public void SaveSessionEnd(double timestamp, string properties)
        {
            lock (_lock)
            {
                // The session control passes NaN and null here to mark that no pause end is
                // pending.
                PlayerPrefs.SetString(UMDConstant.SessionEndTimestamp, timestamp.ToString(CultureInfo.InvariantCulture));
                PlayerPrefs.SetString(UMDConstant.SessionEndProperties, properties);
                PlayerPrefs.Save();
            }
        }

        public double GetSessionEndTimestamp()
        {
            lock (_lock)
            {
                var v = PlayerPrefs.GetString(UMDConstant.SessionEndTimestamp);
                return !string.IsNullOrEmpty(v) ? double.Parse(v, CultureInfo.InvariantCulture) : double.NaN;
            }
        }

        public string GetSessionEndProperties()
        {
            lock (_lock)
            {
                var v = PlayerPrefs.GetString(UMDConstant.SessionEndProperties);
                return v;
            }
        }

        #endregion

        #region Session Tick

        public void SaveSessionTick(double timestamp)
        {
            lock (_lock)
            {
                // Ticks have no properties, so only the timestamp key is written.
                PlayerPrefs.SetString(UMDConstant.SessionTick, timestamp.ToString(CultureInfo.InvariantCulture));
                PlayerPrefs.Save();
            }
        }

        public double GetSessionTick()
        {
            lock (_lock)
            {
                var v = PlayerPrefs.GetString(UMDConstant.SessionTick);
                return !string.IsNullOrEmpty(v) ? double.Parse(v, CultureInfo.InvariantCulture) : double.NaN;
            }
        }

        #endregion
    }
}
