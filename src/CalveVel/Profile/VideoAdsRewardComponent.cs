/*
 * Stores a single profile flag telling whether the reward video has been watched, under
 * "videoadsreward" as an object with the key IsRewardVideoWatched. Init reads that object through
 * DesirializeObj, ToJSON writes it back, and Merge combines two profiles so that a watched flag in
 * either one wins.
 */
using System;
using Boomlagoon.JSON;


namespace CalveVel.Profile
{
    public class VideoAdsRewardComponent : ProfileComponentBase, ISerializableComponent
    {
        private event Action<IProfileComponent, string, object> _propertyChanged;

        public event Action<ISerializableComponent, Operation> SerializablePropertyChanged;

        private const string keyRewardIsWatched = "IsRewardVideoWatched";
        private bool _IsRewardVideoWatched = false;

        public bool IsRewardVideoWatched
        {
            get
            {
                return _IsRewardVideoWatched;
            }
            set
            {
                _IsRewardVideoWatched = value;
            }
        }

        public event Action onChangeChallenge;

        public VideoAdsRewardComponent()
        {

        }

        public override bool Serialize
        {
            get { return true; }
        }
        public string SerializableName
        {
            get { return "videoadsreward"; }
        }

        public object SerializeObject
        {
            get { 
                var obj = new JSONObject();
                obj.Add(keyRewardIsWatched, IsRewardVideoWatched);
                return obj; 
            }

        }

        public override ProfileComponentBase Clone()
        {
            var comp = new VideoAdsRewardComponent();
            comp._IsRewardVideoWatched = _IsRewardVideoWatched;
            return comp;
        }

        /// <summary>
        /// When the profile has no videoadsreward section, the current value, false for a new
        /// component, stays as it is.
        /// </summary>
        public override void Init(JSONObject profileObj)
        {
            if (profileObj.ContainsKey(SerializableName))
            {
                var obj = profileObj.GetObject(SerializableName);
                DesirializeObj(obj);
            }
        }

        /// <summary>
        /// A missing key yields false, so any object passed here always overwrites the flag.
        /// </summary>
        public void DesirializeObj(JSONObject objData)
        {           
            IsRewardVideoWatched = (objData.ContainsKey(keyRewardIsWatched) && objData.GetBoolean(keyRewardIsWatched)) ? true : false;
        }

        /// <summary>
        /// Logical OR: true merged with false gives true, so merging can set the flag but never
        /// clear it.
        /// </summary>
        public override void Merge(ProfileComponentBase other, bool force)
        {
            var comp = other as VideoAdsRewardComponent;
            if (comp != null)
            {
                IsRewardVideoWatched = IsRewardVideoWatched || comp.IsRewardVideoWatched;  
              
            }            
        }

        public override void ToJSON(JSONObject obj)
        {
            obj.Add(SerializableName, SerializeObject as JSONObject);
        }

        /// <summary>
        /// Unsubscribing first means a repeated registration of the same delegate still leaves just
        /// one subscription.
        /// </summary>
        public override void AddPropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            _propertyChanged -= action;
            _propertyChanged += action;
        }

        public override void RemovePropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            _propertyChanged -= action;
        }
    }
}
