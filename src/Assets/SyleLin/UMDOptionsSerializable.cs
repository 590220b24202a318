/*
 * Copies app, session, user and device identifiers from package options and base parameters into a
 * snapshot that Unity's JsonUtility can write and read. The session control stores this JSON next
 * to session start and end times. It later turns the JSON back into this type to describe a
 * session that has already ended. The values live in private fields marked SerializeField, because
 * JsonUtility serializes fields, not properties.
 */
using Assets.SyleLin.Engine.Interfaces;
using UnityEngine;

namespace Assets.SyleLin
{
    [System.Serializable]
    public class UMDOptionsSerializable: IUMDEventPackageOptions, IUMDEventPackageBaseParameters
    {
        /// <summary>
        /// The field names are the JSON keys, so renaming a field stops snapshots that are already
        /// stored from being read back into it.
        /// </summary>
        [SerializeField] private string _appId;
        [SerializeField] private string _platform;
        [SerializeField] private uint _sessionId;
        [SerializeField] private uint _userHash;
        [SerializeField] private uint _deviceHash;
        [SerializeField] private uint _eventId;
        [SerializeField] private int _schemaId;
        [SerializeField] private long _timestamp;
        [SerializeField] private string _appVersion;
        [SerializeField] private string _userId;
        [SerializeField] private string _deviceId;

        /// <summary>
        /// Option values come from options and the rest from parameters. The session control passes
        /// the same object for both.
        /// </summary>
        public UMDOptionsSerializable(IUMDEventPackageOptions options, IUMDEventPackageBaseParameters parameters)
        {
            AppId = options.AppId;
            Platform = options.Platform;
            SessionId = options.SessionId;
            UserHash = options.UserHash;
            DeviceHash = options.DeviceHash;
            EventId = options.EventId;
            SchemaId = parameters.SchemaId;
            Timestamp = parameters.Timestamp;
            AppVersion = parameters.AppVersion;
            UserId = parameters.UserId;
            DeviceId = parameters.DeviceId;
        }

        /// <summary>
        /// The option values have private setters, so they are fixed after construction, while the
        /// base parameters have public setters.
        /// </summary>
        public string AppId
        {
            get { return _appId; }
            private set { _appId = value; }
        }
        
        public string Platform
        {
            get { return _platform; }
            private set { _platform = value; }
        }
        
        public uint SessionId
        {
            get { return _sessionId; }
            private set { _sessionId = value; }
        }
        
        public uint UserHash
        {
            get { return _userHash; }
            private set { _userHash = value; }
        }
        
        public uint DeviceHash
        {
            get { return _deviceHash; }
            private set { _deviceHash = value; }
        }
        
        public uint EventId
        {
            get { return _eventId; }
            private set { _eventId = value; }
        }

        /// <summary>
        /// Not stored. It returns Platform, so it follows a deserialized platform value.
        /// </summary>
        public string PlatformId
        {
            get
            {
                return Platform;
            }
        }

        public int SchemaId
        {
            get
            {
                return _schemaId;
            }
            set
            {
                _schemaId = value;
            }
        }

        public long Timestamp
        {
            get
            {
                return _timestamp;
            }
            set
            {
                _timestamp = value;
            }
        }

        public string AppVersion
        {
            get
            {
                return _appVersion;
            }
            set
            {
                _appVersion = value;
            }
        }

        public string UserId
        {
            get
            {
                return _userId;
            }
            set
            {
                _userId = value;
            }
        }

        public string DeviceId
        {
            get
            {
                return _deviceId;
            }
            set
            {
                _deviceId = value;
            }
        }

        /// <summary>
        /// An auto-property with no serialized field, so JsonUtility neither writes it nor restores
        /// it, and a deserialized copy holds the default false.
        /// </summary>
        public bool Test
        {
            get;
            set;
        }

        /// <summary>
        /// Serializes the current field values. JsonUtility.FromJson&lt;UMDOptionsSerializable&gt;
        /// reads the same text back.
        /// </summary>
        public string ToJson()
        {
            return UnityEngine.JsonUtility.ToJson(this);
        }
    }
}
