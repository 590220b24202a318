/*
 * An abstract scene-setup component whose Init is called by a local bootstrapper.
 */
using UnityEngine;

namespace AppEngine.SceneInitializer
{
    public abstract class SceneInitializerBase : MonoBehaviour
    {
        public abstract void Init();
    }
}
