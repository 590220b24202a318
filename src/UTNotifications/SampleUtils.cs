// Stand-in for UTNotifications' sample SampleUtils: a name that tells one GameObject from another, by its path in the hierarchy.
using UnityEngine;

namespace UTNotifications
{
    public static class SampleUtils
    {
        /// <summary>
        /// The names of the transform and its parents from the root, joined by "/".
        /// </summary>
        public static string UniqueName(Transform transform)
        {
            string name = transform.name;
            for (Transform parent = transform.parent; parent != null; parent = parent.parent)
            {
                name = parent.name + "/" + name;
            }
            return name;
        }
    }
}
