using CalveVel.Helpers.Singleton;
using UnityEngine;

namespace CalveVel.View.Popups
{
    /// <summary>
    /// The lasting parent of popups made at run time, emptied before each scene change.
    /// Clear destroys every child object, so no popup carries over into the next scene.
    /// </summary>
    public class PopupsContainer : PermanentSingleton<PopupsContainer>
    {
        public void Clear()
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
        }
    }
}
