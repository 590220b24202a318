/*
 * Stores client-side profile data under the "clientdata" JSON key: the last client version seen
 * and the real money spent. VersionData splits a dotted version string into four integers and
 * orders versions by comparing them position by position. The LastVersion setter and Merge use
 * that ordering so that the version only moves forward. RealMoneySpent is written to JSON as a
 * string and parsed back to a float in Init. Setting either property raises
 * SerializablePropertyChanged with a SetValue operation on "clientdata.Version" or
 * "clientdata.RealMoneySpent".
 */
using System;
using Boomlagoon.JSON;

namespace CalveVel.Profile
{
    public class VersionData
    {
        /// <summary>
        /// Only the first four parts are parsed, and missing ones become 0: "1.2" gives {1,2,0,0}
        /// and "1.2.3.4.5" gives {1,2,3,4}. Value keeps the string as passed. int.Parse throws
        /// FormatException on a non-numeric or empty part, so "" also throws.
        /// </summary>
        public VersionData(string version)
        {
            this._Version = version;

            string[] parts = _Version.Split(new char[] { '.' });

            _versions = new int[maxCountNumber];

            for (int i = 0; (i < maxCountNumber) && (i < parts.Length); i++)
                _versions[i] = int.Parse(parts[i]);

            for (int i = parts.Length; i < maxCountNumber; i++)
                _versions[i] = 0;
        }

        public VersionData(int v1, int v2 = 0, int v3 = 0, int v4 = 0)
        {
            _Version = string.Format("{0}.{1}.{2}.{3}", v1, v2, v3, v4);
            _versions = new int[maxCountNumber] { v1, v2, v3, v4 };
        }

        public string Value
        {
            get { return _Version; }
        }

        public int[] GetVersions
        {
            get { return _versions; }
        }

        public VersionData Clone()
        {
            // Clones by reparsing Value, so the copy gets the same numbers.
            var data = new VersionData(Value);
            return data;
        }

        public override bool Equals(object obj)
        {
            if (obj as VersionData == null)
                return false;

            return this == (VersionData)obj;
        }

        public override int GetHashCode()
        {
            return ((object)Value).GetHashCode();
        }

        public static bool operator ==(VersionData a, VersionData b)
        {
            return VersionData.Comparison(a, b) == 0;
        }

        public static bool operator !=(VersionData a, VersionData b)
        {
            return VersionData.Comparison(a, b) != 0;
        }

        public static bool operator <(VersionData a, VersionData b)
        {
            return VersionData.Comparison(a, b) < 0;
        }

        public static bool operator > (VersionData a, VersionData b)
        {
            return VersionData.Comparison(a, b) > 0;
        }

        public static bool operator <= (VersionData a, VersionData b)
        {
            return VersionData.Comparison(a, b) <= 0;
        }

        public static bool operator >= (VersionData a, VersionData b)
        {
            return VersionData.Comparison(a, b) >= 0;
        }

        public static int Comparison(VersionData a, VersionData b)
        {
            if ((object)a == b)
                return 0;

            if ((object)a == null && (object)b == null)
                return 0;

            if ((object)a == null)
                return -1;

            if ((object)b == null)
                return 1;

            if ((a._versions == null) || (b._versions == null))
                return 0;

            if ((a._versions == null))
                return -1;

            if (b._versions == null)
                return 1;

            if (a._versions.Length != b._versions.Length)
                return a._versions.Length.CompareTo(b._versions.Length);

            for (int i = 0; i < a._versions.Length; i++)
            {
                if (a._versions[i] != b._versions[i])
                    return a._versions[i].CompareTo(b._versions[i]);
            }

            return 0;
        }

        /// <summary>
        /// Shared default that LastVersion starts from.
        /// </summary>
        public static VersionData empty = new VersionData("0.0.0.0");

        const int maxCountNumber = 4;

        string _Version = string.Empty;
        int[] _versions;
    }

    public class ClientDataComponent : ProfileComponentBase, ISerializableComponent
    {
        event Action<IProfileComponent, string, object> _propertyChanged;
        public event Action<ISerializableComponent, Operation> SerializablePropertyChanged;

        private const string KEY_REALMONEYSPENT = "RealMoneySpent";
        private const string KEY_VERSION = "Version";

        private float _realMoneySpent;

        private VersionData _lastVersion = VersionData.empty;

        public ClientDataComponent() { }

        public VersionData LastVersion
        {
            get
            {
                return _lastVersion;
            }
            set
            {
                // Only a newer version replaces the stored one. An older one is ignored, but the
                // event below still fires, carrying the kept version.
                if (_lastVersion < value)
                {
                    _lastVersion = value;
                }

                if (SerializablePropertyChanged != null)
                {
                    SerializablePropertyChanged(this, new Operation(SerializableName + "." + KEY_VERSION, _lastVersion, OperationType.SetValue));
                }
            }
        }

        public float RealMoneySpent
        {
            get
            {
                return _realMoneySpent;
            }
            set
            {
                // Unlike LastVersion, any value is accepted here, smaller ones included.
                _realMoneySpent = value;

                if (SerializablePropertyChanged != null)
                {
                    SerializablePropertyChanged(this, new Operation(SerializableName + "." + KEY_REALMONEYSPENT, _realMoneySpent, OperationType.SetValue));
                }
            }
        }

        #region ISerializableComponent Support
        public override bool Serialize { get { return true; } }

        public string SerializableName
        {
            get { return "clientdata"; }
        }

        public void UpdateVersion(string nVersion)
        {
            LastVersion = new VersionData(nVersion);
        }

        public object SerializeObject
        {
            get
            {
                JSONObject result = new JSONObject();
                // Both values are written as strings; Init reads them back with GetString.
                result.Add(KEY_VERSION, LastVersion.Value.ToString());
                result.Add(KEY_REALMONEYSPENT, RealMoneySpent.ToString());
                return result;
            }
        }
        #endregion

        public override ProfileComponentBase Clone()
        {
            ClientDataComponent clone = new ClientDataComponent();
            // Both the version and RealMoneySpent are copied.
            clone.LastVersion = LastVersion.Clone();
            clone.RealMoneySpent = RealMoneySpent;
            return clone;
        }

        public override void Init(JSONObject profileObj)
        {
            if (profileObj.ContainsKey(SerializableName))
            {
                JSONObject clientData = profileObj.GetObject(SerializableName);

                // A malformed version string makes the VersionData constructor throw, and this
                // method does not catch it. Init sets the fields directly, so it raises no events
                // and skips the forward-only check.
                string version = clientData.GetString(KEY_VERSION);

                _lastVersion = new VersionData(version);

                if (clientData.ContainsKey(KEY_REALMONEYSPENT))
                {
                    string realMoneySpent = clientData.GetString(KEY_REALMONEYSPENT);

                    if (!string.IsNullOrEmpty(realMoneySpent))
                    {
                        // On a parse failure TryParse writes 0 into the field.
                        float.TryParse(realMoneySpent, out _realMoneySpent);
                    }
                }
            }
        }

        public override void Merge(ProfileComponentBase other, bool force)
        {
            ClientDataComponent otherData = other as ClientDataComponent;

            // Each value keeps the larger of the two. The setters fire events only when the other
            // side is larger.
            if (LastVersion < otherData.LastVersion)
                LastVersion = otherData.LastVersion;

            if (RealMoneySpent < otherData.RealMoneySpent)
                RealMoneySpent = otherData.RealMoneySpent;
        }

        public override void ToJSON(JSONObject obj)
        {
            // Attaches the same object that SerializeObject builds, under "clientdata".
            obj.Add(SerializableName, SerializeObject as JSONObject);
        }

        public override void AddPropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            // Remove then add, so a delegate is subscribed at most once.
            _propertyChanged -= action;
            _propertyChanged += action;
        }

        public override void RemovePropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            _propertyChanged -= action;
        }
        public event Action onChangeChallenge;
    }
}
