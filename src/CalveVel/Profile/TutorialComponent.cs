/*
 * Keeps the set of tutorial strip IDs recorded in a player profile and stores it under the
 * "tutorial" key as a JSON array of strings. Init fills the list from a loaded profile, ToJSON
 * writes it back, and Clone and Merge copy or combine IDs between components. AddStrip is the path
 * that notifies both the property-change listeners and the SerializablePropertyChanged
 * subscribers, and it ignores an ID that is already present.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;

using CalveVel.Helpers;
using CalveVel.Helpers.Singleton;
using CalveVel.Tutorial;

namespace CalveVel.Profile
{
    public class TutorialComponent : ProfileComponentBase, ISerializableComponent
    {
        /// <summary>
        /// Strip IDs in insertion order; AddStrip keeps them unique.
        /// </summary>
        private List<string> _strips;

        public TutorialComponent()
        {
            _strips = new List<string>();
        }

        private event Action<IProfileComponent, string, object> _propertyChanged;

        public event Action<ISerializableComponent, Operation> SerializablePropertyChanged;

        #region Implementation of ISerializableComponent

        public string SerializableName { get { return "tutorial"; } }

        public object SerializeObject
        {
            get
            {
                var arr = new JSONArray();
                var count = _strips.Count;
                for (int i = 0; i < count; i++)
                    arr.Add(_strips[i]);

                return arr;
            }
        }

        #endregion

        /// <summary>
        /// IDs are appended as read, so calling Init on a non-empty component adds to what is
        /// already there; unlike AddStrip it neither checks for duplicates nor raises events. A
        /// missing key or a null array leaves the list unchanged.
        /// </summary>
        public override void Init(JSONObject profileObj)
        {
            if (profileObj.ContainsKey(SerializableName))
            {
                var arr = profileObj.GetArray(SerializableName);
                if (arr != null)
                {
                    var count = arr.Length;
                    for (int i = 0; i < count; ++i)
                        _strips.Add(arr[i].Str);
                }
            }
        }

        public void AddStrip(ITutorialStrip strip)
        {
            AddStrip(strip.ID);
        }

        /// <summary>
        /// For a new ID, listeners first receive (this, "tutorial", id), then serializable
        /// subscribers receive an AddValue operation for the same key and ID.
        /// </summary>
        public void AddStrip(string id)
        {
            if (!_strips.Contains(id))
            {
                _strips.Add(id);

                if (_propertyChanged != null)
                    _propertyChanged(this, SerializableName, id);

                if (SerializablePropertyChanged != null)
                    SerializablePropertyChanged(this, new Operation(SerializableName, id, OperationType.AddValue));
            }
        }

        public bool Contains(ITutorialStrip strip)
        {
            return Contains(strip.ID);
        }

        public bool Contains(string id)
        {
            return _strips.Contains(id);
        }

        public void RemoveTutorial(string id)
        {
            if (Contains(id))
            {
                _strips.Remove(id);
            }
        }

        /// <summary>
        /// Returns the internal list itself, so a caller's edits change this component without
        /// raising any event.
        /// </summary>
        public List<string> GetStrips()
        {
            return _strips;
        }

        public override void ToJSON(JSONObject obj)
        {
            obj.Add(SerializableName, SerializeObject as JSONArray);
        }

        /// <summary>
        /// Only the IDs are copied; subscribers of either event stay with the original component.
        /// </summary>
        public override ProfileComponentBase Clone()
        {
            var comp = new TutorialComponent();
            for (int i = 0; i < _strips.Count; i++)
            {
                comp._strips.Add(_strips[i]);
            }

            return comp;
        }

        /// <summary>
        /// Adds the other component's IDs through AddStrip, so each ID not yet present is appended
        /// in the other's order and raises both notifications. An argument that is not a
        /// TutorialComponent changes nothing.
        /// </summary>
        public override void Merge(ProfileComponentBase other, bool force)
        {
            var comp = other as TutorialComponent;
            if (comp == null)
                return;

            for (var i = 0; i < comp._strips.Count; i++)
            {
                AddStrip(comp._strips[i]);
            }
        }

        /// <summary>
        /// Removing before adding keeps a delegate registered at most once, even if it is passed in
        /// repeatedly.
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
