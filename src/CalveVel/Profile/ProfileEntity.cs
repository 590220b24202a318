using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using CalveVel.Users;

namespace CalveVel.Profile
{
    /// <summary>
    /// A player profile: its user and its components. The whole profile is written to one JSON
    /// object ("user" plus each serialized component under its own key) and read back from it.
    /// Change handlers added here are attached to every component, present and later added.
    /// </summary>
    public abstract class ProfileEntity
    {
        private readonly List<ProfileComponentBase> _components = new List<ProfileComponentBase>();
        private readonly List<Action<IProfileComponent, string, object>> _handlers = new List<Action<IProfileComponent, string, object>>();

        public User User { get; set; }

        public ProfileComponentBase GetComponent(Type type)
        {
            return _components.Find(x => type.IsInstanceOfType(x));
        }

        public void AddComponent(ProfileComponentBase component)
        {
            component.Profile = this;
            _components.Add(component);
            foreach (var handler in _handlers)
            {
                component.AddPropertyChangeAction(handler);
            }
        }

        public void AddPropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            _handlers.Remove(action);
            _handlers.Add(action);
            foreach (var component in _components)
            {
                component.AddPropertyChangeAction(action);
            }
        }

        public void RemovePropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            _handlers.Remove(action);
            foreach (var component in _components)
            {
                component.RemovePropertyChangeAction(action);
            }
        }

        protected IEnumerable<Action<IProfileComponent, string, object>> GetHandlers()
        {
            return _handlers.ToArray();
        }

        protected void RemoveHandlers()
        {
            foreach (var handler in GetHandlers())
            {
                RemovePropertyChangeAction(handler);
            }
        }

        protected void AddHandlers(IEnumerable<Action<IProfileComponent, string, object>> handlers)
        {
            foreach (var handler in handlers)
            {
                AddPropertyChangeAction(handler);
            }
        }

        /// <summary>
        /// Drops every component and starts from the anonymous user of this device; the profile
        /// type then adds its empty components.
        /// </summary>
        internal virtual void SetEmptyProfile()
        {
            _components.Clear();
            User = User.Default;
        }

        internal virtual void SetDefaultProfile()
        {
        }

        public void Init(JSONObject profileObj)
        {
            if (profileObj.ContainsKey("user"))
            {
                User = User.Parse(profileObj.GetObject("user"));
            }
            foreach (var component in _components)
            {
                component.Init(profileObj);
            }
        }

        public JSONObject ToJSON()
        {
            var obj = new JSONObject();
            obj.Add("user", User.ToJSON());
            foreach (var component in _components)
            {
                if (component.Serialize)
                {
                    component.ToJSON(obj);
                }
            }
            return obj;
        }
    }

    /// <summary>
    /// Creates profiles of the given type, either with the game's default content or read from
    /// saved JSON over empty components.
    /// </summary>
    public abstract class ProfileEntity<T> : ProfileEntity where T : ProfileEntity<T>, new()
    {
        public static T CreateDefault()
        {
            var profile = new T();
            profile.SetDefaultProfile();
            return profile;
        }

        public static T Parse(string json)
        {
            var profile = new T();
            profile.SetEmptyProfile();
            profile.Init(JSONObject.Parse(json));
            return profile;
        }
    }
}
