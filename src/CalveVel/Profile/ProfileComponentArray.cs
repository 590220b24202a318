using System;
using System.Collections.Generic;
using Boomlagoon.JSON;

namespace CalveVel.Profile
{
    /// <summary>
    /// A component made of components of one kind, written as an array under SerializableName; the
    /// n-th entry of the array belongs to the n-th component.
    /// </summary>
    public abstract class ProfileComponentArray : ProfileComponentBase
    {
        protected ProfileComponentArray()
        {
            Components = new List<ProfileComponentBase>();
            ComponentType = ComponentTypeEnum.Serializibale;
        }

        public List<ProfileComponentBase> Components { get; private set; }

        public abstract string SerializableName { get; }

        /// <summary>
        /// A component already in the array is not added twice.
        /// </summary>
        public virtual bool AddComponent(ProfileComponentBase component)
        {
            if (component == null || Components.Contains(component))
            {
                return false;
            }
            component.Profile = Profile;
            Components.Add(component);
            return true;
        }

        public virtual bool RemoveComponent(ProfileComponentBase component)
        {
            return Components.Remove(component);
        }

        public override void Init(JSONObject profileObj)
        {
            JSONArray array = profileObj.GetArray(SerializableName);
            if (array == null)
            {
                return;
            }
            for (int i = 0; i < array.Length && i < Components.Count; i++)
            {
                if (array[i].Obj != null)
                {
                    Components[i].Init(array[i].Obj);
                }
            }
        }

        public override void ToJSON(JSONObject obj)
        {
            JSONArray array = new JSONArray();
            foreach (ProfileComponentBase component in Components)
            {
                JSONObject componentObj = new JSONObject();
                component.ToJSON(componentObj);
                array.Add(componentObj);
            }
            obj.Add(SerializableName, array);
        }

        /// <summary>
        /// Components are matched by Name; one the other array has and this one lacks is added as a
        /// copy.
        /// </summary>
        public override void Merge(ProfileComponentBase other, bool force)
        {
            ProfileComponentArray otherArray = other as ProfileComponentArray;
            if (otherArray == null)
            {
                return;
            }
            foreach (ProfileComponentBase otherComponent in otherArray.Components)
            {
                ProfileComponentBase own = Components.Find(x => x.Name == otherComponent.Name);
                if (own != null)
                {
                    own.Merge(otherComponent, force);
                }
                else
                {
                    AddComponent(otherComponent.Clone());
                }
            }
        }

    }
}
