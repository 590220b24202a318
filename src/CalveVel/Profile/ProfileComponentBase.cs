using System;
using Boomlagoon.JSON;

namespace CalveVel.Profile
{
    /// <summary>
    /// Base of every profile component. A component reads its own part of the profile JSON in Init
    /// and writes it back in ToJSON; the profile that holds it is set when it is added.
    /// </summary>
    public abstract class ProfileComponentBase : IProfileComponent
    {
        public virtual event Action<IProfileComponent, string, int> OnDeltaPropertyChanged;

        public ProfileEntity Profile { get; internal set; }

        /// <summary>
        /// The type name, unless a component names itself.
        /// </summary>
        public virtual string Name
        {
            get { return GetType().Name; }
        }

        public ComponentTypeEnum ComponentType { get; set; }

        /// <summary>
        /// Whether the profile writes this component out; every component is written unless it
        /// says otherwise (pending requests and invite responses come from the server).
        /// </summary>
        public virtual bool Serialize
        {
            get { return true; }
        }

        public void Init(string profileJson)
        {
            Init(JSONObject.Parse(profileJson));
        }

        public virtual void Init(JSONObject profileObj)
        {
        }

        public virtual void ToJSON(JSONObject obj)
        {
        }

        public virtual void Update(DateTime currentDateTime)
        {
        }

        public virtual ProfileComponentBase Clone()
        {
            return (ProfileComponentBase)MemberwiseClone();
        }

        /// <summary>
        /// Folds the values of another copy of this component into this one; force lets the other
        /// copy win where a component would otherwise keep its own value.
        /// </summary>
        public abstract void Merge(ProfileComponentBase other, bool force);

        public abstract void AddPropertyChangeAction(Action<IProfileComponent, string, object> action);

        public abstract void RemovePropertyChangeAction(Action<IProfileComponent, string, object> action);
    }
}
