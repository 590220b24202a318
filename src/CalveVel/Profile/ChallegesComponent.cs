/*
 * Tracks level and progress per challenge for a profile, stored as a JSON array under the
 * "challenges" key. ChallengeData holds one challenge's id, level and progress, and converts to
 * and from a JSON object with the keys "id", "progress" and "level". ChallengesComponent keys
 * those records by id. GetDataChallenge creates and stores a zeroed record the first time an id is
 * asked for, so reading an unknown id also adds it. Merge runs every challenge of another
 * component through GetDataChallenge and ChallengeData.Merge, keeping the more advanced record for
 * each id.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using BubbleBirds5.Model.Boosts;

namespace CalveVel.Profile
{

    public class ChallengeData
    {
        /// <summary>
        /// Read-only from outside; set only by CreateEmpty or Init.
        /// </summary>
        private string _IdChallenge = string.Empty ;
        private int _level = new int();
        private int _progress = new int();

        public ChallengeData() { }

        public string IdChallenge
        {
            get
            {
                return _IdChallenge;
            }
        }

        public int Level
        {
            get
            {
                return _level;
            }
            set
            {
                _level = value;
            }
        }

        public int Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                _progress = value;
            }
        }

        public void CreateEmpty(string id)
        {
            _IdChallenge = id;
            _level = 0;
            _progress = 0;
        }

        public void Init(JSONObject data)
        {
            // Keys missing from the JSON leave current values, so a fresh object keeps an empty
            // id, level 0 and progress 0.
            if (data.ContainsKey("id"))
            {
                _IdChallenge = data.GetString("id");
            }
            if (data.ContainsKey("progress"))
            {
                _progress = (int)data.GetNumber("progress");
            }
            if (data.ContainsKey("level"))
            {
                _level = (int)data.GetNumber("level");
            }
        }

        /// <summary>
        /// Level decides first, and progress only at equal levels; the winning level and progress
        /// are taken together. With this at level 2 and progress 80, other at level 3 and progress
        /// 10 gives 3/10, and other at level 2 and progress 50 leaves 2/80.
        /// </summary>
        public void Merge(ChallengeData otherData)
        {
            if (IdChallenge.Equals(otherData.IdChallenge))
            {
                bool isChange = false;
                if (Level == otherData.Level)
                {
                    if (this.Progress < otherData.Progress)
                    {
                        isChange = true;
                    }
                }
                else if (Level < otherData.Level)
                {
                    isChange = true;
                }
                if (isChange)
                {
                    Level = otherData.Level;
                    this.Progress = otherData.Progress;
                }
            }
            else
            {
                // Mismatched ids only log an error through Unity; nothing is changed.
                UnityEngine.Debug.LogError("error merg challenges");
            }
        }

        public JSONObject GetData
        {
            get
            {
                JSONObject _data = new JSONObject();
                _data.Add("id", IdChallenge);
                // Numbers are stored as doubles, and Init casts them back to int.
                _data.Add("progress", (double)Progress);
                _data.Add("level", (double)Level);
                return _data;
            }
        }

    }

    public class ChallengesComponent : ProfileComponentBase, ISerializableComponent
    {
        event Action<IProfileComponent, string, object> _propertyChanged;
        public event Action<ISerializableComponent, Operation> SerializablePropertyChanged;


        /// <summary>
        /// Records keyed by IdChallenge.
        /// </summary>
        Dictionary<string, ChallengeData> _challenges;

        public ChallengesComponent()
        {
            _challenges = new Dictionary<string, ChallengeData>();
        }

        public ChallengeData GetDataChallenge(string id)
        {
            if (_challenges.ContainsKey(id))
            {
                return _challenges[id];
            }
            // A new record has level 0 and progress 0 and is stored under its id before being
            // returned.
            ChallengeData data = new ChallengeData();
            data.CreateEmpty(id);
            _challenges.Add(data.IdChallenge, data);
            return data;
        }

        public Dictionary<string, ChallengeData> GetChallenges()
        {
            // Returns the live dictionary, so callers' changes affect this component directly.
            return _challenges;
        }

        void ParseDataChallenge()
        {

        }

        #region ISerializableComponent Support
        public override bool Serialize { get { return true; } }

        public string SerializableName
        {
            get { return "challenges"; }
        }

        public object SerializeObject
        {
            get
            {
                // One JSON object per record, in dictionary enumeration order.
                JSONArray result = new JSONArray();
                foreach(var ch in _challenges)
                {
                    result.Add(ch.Value.GetData);
                }
                
                return result;
            }
        }
        #endregion

        public override ProfileComponentBase Clone()
        {
            ChallengesComponent clone = new ChallengesComponent();
            // Each ChallengeData is copied, so changes to one component do not show in the other.
            clone._challenges = new Dictionary<string, ChallengeData>();
            foreach (var ch in _challenges)
            {
                ChallengeData copy = new ChallengeData();
                copy.CreateEmpty(ch.Value.IdChallenge);
                copy.Level = ch.Value.Level;
                copy.Progress = ch.Value.Progress;
                clone._challenges.Add(ch.Key, copy);
            }
            return clone;
        }

        public override void Init(JSONObject profileObj)
        {
            if (profileObj.ContainsKey(SerializableName))
            {
                JSONArray challegesData = profileObj.GetArray(SerializableName);

                foreach(var ch in challegesData)
                {
                    ChallengeData data = new ChallengeData();
                    data.Init(ch.Obj);
                    // Dictionary.Add throws ArgumentException if an id repeats in the array or is
                    // already present, which stops the load at that element.
                    _challenges.Add(data.IdChallenge, data);
                }
            }
        }

        public override void Merge(ProfileComponentBase other, bool force)
        {
            ChallengesComponent otherData = other as ChallengesComponent;

            if(otherData != null)
            {
                foreach(var challenge in otherData._challenges)
                {
                    // Missing ids are created zeroed first, so Merge then adopts the other record
                    // only if its level or progress is higher. A 0/0 record stays as the created
                    // entry.
                    ChallengeData ch = GetDataChallenge(challenge.Value.IdChallenge);
                    if(ch != null)
                    {
                        ch.Merge(challenge.Value);
                    }
                    else
                    {
                        _challenges.Add(challenge.Key, challenge.Value);
                    }
                    
                }
            }
        }

        public override void ToJSON(JSONObject obj)
        {
            // Writes the same array that SerializeObject builds, the form Init expects.
            obj.Add(this.SerializableName, SerializeObject as JSONArray);
        }

        public override void AddPropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            // Remove then add, so repeated calls leave the delegate subscribed once.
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
