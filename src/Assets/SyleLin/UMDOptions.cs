using System;
using Assets.SyleLin.Engine;
using Assets.SyleLin.Engine.Const;
using Assets.SyleLin.Engine.DebugTools;
using Assets.SyleLin.Engine.Interfaces;
using Assets.SyleLin.Interfaces;
using Assets.SyleLin.Tools;
using UnityEngine;
using Assets.SyleLin.Engine.Protocol;
using Assets.SyleLin.Infrastructure;

namespace Assets.SyleLin {
	/// <summary>
	/// Represents a set of options that are required to UMD initialize
	/// </summary>
	public class UMDOptions : IUMDEventPackageOptions, IUMDEventPackageBaseParameters, IUMDEventPackesQueryManagerOptions, IUMDSendEventPacketRequestOptions, IUMDLoggerOptions, IUMDSessionIdControlOptions {
        /// <summary>
        /// Lets the session control set or clear the id; after clearing, the next SessionId read
        /// takes a new value from the clock.
        /// </summary>
        uint? IUMDSessionIdControlOptions.SessionId { get { return this._sessionId; } set { this._sessionId = value; } }

        private uint? _sessionId;

        private IUMDCoroutine _unityHelper;

        private uint SessionId {
            get {
                if (this._sessionId.HasValue == false) {
                    // Whole seconds since the Unix epoch, truncated by the cast and taken on the
                    // first read.
                    this._sessionId = (uint) UMDTools.FromUnixEra( DateTime.UtcNow).TotalSeconds;
                }
                return this._sessionId.Value;
            }
        }

        private uint EventsPerSession { get; set; }
        /// <summary>
        /// Returns the current count, then increments: the first id is 0, and after uint.MaxValue
        /// it wraps to 0. Nothing in this class resets it on a new session.
        /// </summary>
        private uint GetEventId() {
            var eventId = this.EventsPerSession;
            EventsPerSession++;
            return eventId;
        }

        /// <summary>
        /// Optional
        /// </summary>
        public string LogsDir {
            get {
                if (string.IsNullOrEmpty(this._logsDir)) {
                    // Rebuilt from the template and IOPath whenever empty, so assigning null or ""
                    // restores the default.
                    this._logsDir = string.Format(UMDConstant.PathLogsTemplate, IOPath);
                }
                return this._logsDir;
            }
            set { this._logsDir = value; }
        }

        /// <summary>
        /// required
        /// </summary>
        public string ServerUrl { get; set; }

        /// <summary>
        /// Optional
        /// Use true for debug build, this will includes "Test":true in logevent
        /// 
        /// default = false
        /// </summary>
        public bool DebugBuild {
            get { return this._debugBuild; }
            set { this._debugBuild = value; }
        }

		/// <summary>
		/// required
		/// </summary>
		public string AppId { get; set; }

		/// <summary>
		/// platform id
		/// </summary>
		public string PlatformId { get; set; }

		/// <summary>
		/// user id hash
		/// optional
		/// </summary>
		public byte[] UserHash { get; set; }

		/// <summary>
		/// required
		/// </summary>
		public byte[] DeviceHash { get; set; }

		public int SchemaId { get; set; }

		/// <summary>
		/// required
		/// build version
		/// </summary>
		public string AppVersion { get; set; }

		/// <summary>
		/// Optional
		/// </summary>
		public string IOPath { get; set; }

		public IUMDClientIO ClientIO { get; set; }

		/// <summary>
		/// Optional
		/// Console and File log output level.
		/// </summary>
		public UMDLoggingLevel LoggingLevel { get; set; }

		/// <summary>
		/// Optional
		/// true - append log to exists log (log between current session)
		/// false - delete log before session (no log from previous game)
		/// </summary>
		public bool AlwaysAppendLogFiles { get; set; }

		/// <summary>
		/// Optional
		/// true - will try to write logs to disk. It difficult test app
		/// false - does't create log files
		/// </summary>
		public bool LogFileEnabled { get; set; }

        /// <summary>
        /// Optional. Default false
        /// 
        /// true - will write unpacked value of event packages to disk/unity console
        /// false - will write EventPackesListManager count and file name only
        /// </summary>
		public bool DetailedLogOfEventPackageBeforeSend { get; set; }

        /// <summary>
        /// Defaults are set here; object initializer values are applied after the constructor and
        /// override them.
        /// </summary>
        public UMDOptions() {
			this.Initialize();
		}

		private void Initialize() {
            if (this._unityHelper == null) {
                this._unityHelper = UMDUpdateManager.Instance;
            }

            this.ServerUrl = UMDConstant.DefaultServerUrl;
            this.LoggingLevel = UMDConstant.DefaultLoggingLevel;
            this.LogFileEnabled = UMDConstant.DefaultLogFileEnabled;
			this.SchemaId = UMDConstant.DefaultSchemaId;
			this.PlatformId = UMDConstant.DefaultPlatformId;
		}

        #region explicit interfaces implementations

		string IUMDEventPackageOptions.AppId {
			get { return this.AppId; }
		}

		string IUMDEventPackageOptions.Platform {
			get { return this.PlatformId; }
		}

        uint IUMDEventPackageOptions.SessionId { get { return this.SessionId; } }

        uint IUMDEventPackageOptions.UserHash {
			// Reads the first four bytes in platform byte order: bytes 01 02 03 04 give 0x04030201
			// on little-endian. Fewer than four bytes yield 0.
			get { return (this.UserHash == null) || (this.UserHash.Length < 4) ? 0u : BitConverter.ToUInt32(this.UserHash, 0); }
		}

		uint IUMDEventPackageOptions.DeviceHash {
			get { return (this.DeviceHash == null) || (this.DeviceHash.Length < 4) ? 0u : BitConverter.ToUInt32(this.DeviceHash, 0); }
		}

		/// <summary>
		/// Each read consumes an id, so read it once per package.
		/// </summary>
		uint IUMDEventPackageOptions.EventId {
			get { return this.GetEventId(); }
		}

		long IUMDEventPackageBaseParameters.Timestamp {
			// Milliseconds, whereas SessionId counts seconds.
			get { return (long)UMDTools.FromUnixEra(DateTime.UtcNow).TotalMilliseconds; }
		}
        
        string _userId;
        /// <summary>
        /// An explicit UserId wins; otherwise the whole UserHash is returned as uppercase hex, for
        /// example 40 characters for a 20-byte hash.
        /// </summary>
        public string UserId {
			get {
				if( string.IsNullOrEmpty( this._userId ) == false ) {
					return this._userId;
				}

				return (this.UserHash == null) || (this.UserHash.Length < 4)  ? string.Empty : this.UserHash.HashToString();
			}

            set {
                if (this._userId != value) {
                    this._userId = value;
                }
            }
		}

        string IUMDEventPackageBaseParameters.DeviceId {
			// The full hash as hex, while the interface DeviceHash keeps only its first four
			// bytes; under four bytes they give empty and 0.
			get { return (this.DeviceHash == null) || (this.DeviceHash.Length < 4) ? string.Empty : this.DeviceHash.HashToString(); }
		}

		bool IUMDEventPackageBaseParameters.Test {
			get { return this.DebugBuild; }
		}

        IUMDCoroutine IUMDSendEventPacketRequestOptions.UnityHelper { get { return this._unityHelper; } }
        IUMDEventPackageSerializer IUMDSendEventPacketRequestOptions.EventPackageSerializer { get { return this.EventPackageSerializer; } }

        #endregion

        /// <summary>
        /// Set by the UMD constructor; null until then.
        /// </summary>
        internal IUMDEventPackageSerializer EventPackageSerializer;
        private string _logsDir;
        private bool _debugBuild;
    }
}
