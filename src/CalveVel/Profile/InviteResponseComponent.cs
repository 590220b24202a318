/*
 * Holds the list of players who answered the local player's invites. The list is loaded from the
 * "invited" section of a profile JSON and is never written back, since Serialize returns false.
 * Init hands that section to InviteResponceContainer and then notifies listeners through the
 * "requests" property. Merge copies another component's responses into this one's container.
 */
using System;
using Boomlagoon.JSON;
using CalveVel.Profile.Requests;

namespace CalveVel.Profile
{
    public class InviteResponseComponent : ProfileComponentBase
    {
        public InviteResponceContainer Container { get; private set; }
        /// <summary>
        /// Reads through to the container, so it reflects whatever Init or Merge last left there.
        /// </summary>
        public int ResponsesCount { get { return Container.RequestsCount; } }
        public InviteResponseComponent()
        {
            Container = new InviteResponceContainer();
        }

        public override bool Serialize
        {
            get { return false; }
        }

        public string SerializableName { get { return "invited"; } }
        public object SerializeObject
        {
            get { return null; }
        }

        public override void Init(JSONObject profileObj)
        {
            if (profileObj == null)
            {
                return;
            }

            // A missing "invited" key leaves the current responses untouched and raises no
            // notification; when the key is present, Container.Init replaces the list wholesale.
            if (profileObj.ContainsKey(SerializableName))
            {
                var obj = profileObj.GetObject(SerializableName);
                Container.Init(obj);

                if (_propertyChanged != null)
                {
                    _propertyChanged(this, "requests", null);
                }
            }
        }

        public override void Merge(ProfileComponentBase other, bool force)
        {
            var inviteResponseComponent = other as InviteResponseComponent;
            if (inviteResponseComponent != null)
            {
                // AddResponse skips responses the container already holds, and a component of any
                // other type is ignored; Merge raises no change notification.
                foreach (var response in inviteResponseComponent.Container.AcceptedMyInvite())
                {
                    Container.AddResponse(response);
                }
            }
        }

        public override void AddPropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            // Removing before adding means that registering the same handler several times through
            // this method still leaves a single subscription.
            _propertyChanged -= action;
            _propertyChanged += action;
        }

        public override void RemovePropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            _propertyChanged -= action;
        }

        private event Action<IProfileComponent, string, object> _propertyChanged;
    }
}
