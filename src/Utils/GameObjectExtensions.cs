/*
 * Returns the first component of type T on the GameObject, adding one only if none is attached.
 */
using UnityEngine;


namespace Utils
{
    public static class GameObjectExtensions
    {

        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            if (component == null)
            {
                component = gameObject.AddComponent<T>();
            }
            return component;
        }
    }
}
