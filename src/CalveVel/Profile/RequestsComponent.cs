/*
 * Tracks request containers per supported type name for the profile's own user, read from the
 * "begging" then "answer" section of a profile JSON. Types must be registered with
 * AddSupportedTypes before Init, because Init only fills keys that already exist. A registered
 * type stays mapped to null until a load supplies its data. The component takes no part in
 * serialization: Serialize is false and SerializeObject is null. After a load, one "requests"
 * change is raised with a null value.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using UnityEngine;
using CalveVel.Profile.Requests;

namespace CalveVel.Profile
{
    public class RequestsComponent : ProfileComponentBase
    {
        /// <summary>
        /// Keys are the supported request types. A null value means the type is registered but not
        /// loaded yet.
        /// </summary>
        private Dictionary<string, RequestsContainer> _messages;
        public RequestsComponent()
        {
            _messages = new Dictionary<string, RequestsContainer>();
        }

        private event Action<IProfileComponent, string, object> _propertyChanged;

        /// <summary>
        /// Registered types whose container is still null add nothing to the total.
        /// </summary>
        public int RequestsCount
        {
            get
            {
                int count = 0;
                foreach (KeyValuePair<string, RequestsContainer> keyValuePair in _messages)
                {
                    if (keyValuePair.Value != null)
                    {
                        count += keyValuePair.Value.RequestCount;
                    }
                }
                return count;
            }
        } 

        public override bool Serialize
        {
            get { return false; }
        }
        public string SerializableName
        {
            get { return "begging"; }
        }

        public object SerializeObject
        {
            get { return null; }
        }

        public override void Init(JSONObject profileObj)
        {
            if (profileObj == null)
                return;
            
            if(profileObj.ContainsKey(SerializableName))
            {
                JSONObject info = profileObj.GetObject(SerializableName);
                if (info != null && info.ContainsKey("answer"))
                {
                    JSONObject mess = info.GetObject("answer");

                    // The keys are copied first because assigning _messages[key] while enumerating
                    // _messages.Keys would invalidate the enumerator.
                    List<string> keys = new List<string>(_messages.Keys);

                    var count = keys.Count;
                    for (int i = 0; i < count; i++)
                    {
                        // Types absent from "answer" keep whatever container they had before.
                        // Types in "answer" that were never registered are ignored.
                        if (mess.ContainsKey(keys[i]))
                        {
                            var container = new RequestsContainer(keys[i]);
                            // Profile.User.Info.ID becomes the receiver of every loaded request,
                            // which is the id that AskedMe and GrantedMe filter on.
                            container.Init(Profile.User.Info.ID, mess.GetObject(keys[i]));
                            _messages[keys[i]] = container;
                        }
                    }

                    // Raised even when none of the registered types was present in "answer".
                    if (_propertyChanged != null)
                    {
                        _propertyChanged(this, "requests", null);
                    }
                }
            }
        }


        /// <summary>
        /// Names already registered, or repeated within the array, are skipped. New names map to
        /// null until Init loads them.
        /// </summary>
        public void AddSupportedTypes(string[] supportedTypes)
        {
            for (int i = 0, n = supportedTypes.Length; i < n; i++)
            {
                if (!_messages.ContainsKey(supportedTypes[i])) 
                    _messages.Add(supportedTypes[i], null);
            }
        }

        public IEnumerable<string> GetSupportedTypes()
        {
            return _messages.Keys;
        }

        /// <summary>
        /// Returns null both for an unknown type and for a registered type that has not been loaded
        /// yet.
        /// </summary>
        public RequestsContainer GetRequestsContainer(string type)
        {
            if (_messages.ContainsKey(type))
            {
                return _messages[type];
            }
            
             return null;
        }
        
        public override void ToJSON(JSONObject obj)
        {
      
        }

        /// <summary>
        /// Cloning this component is not supported, and callers get NotSupportedException.
        /// </summary>
        public override ProfileComponentBase Clone()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only the other component's type names are taken; its loaded containers are not copied.
        /// </summary>
        public override void Merge(ProfileComponentBase other, bool force)
        {
            RequestsComponent requestsComponent = other as RequestsComponent;
            if (requestsComponent != null)
            {
                foreach (var keyValuePair in requestsComponent._messages)
                {
                    AddSupportedTypes(new string[1] { keyValuePair.Key });
                }
            }
        }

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
