/*
 * A per-scene hook that EntryPoint looks up and calls; by default it passes Init on to its
 * assigned scene initializer.
 */
using UnityEngine;
using AppEngine.SceneInitializer;

namespace AppEngine
{
    public class LocalBootstrapperBase : MonoBehaviour
    {
        [SerializeField] SceneInitializerBase _sceneInitializer;

        public virtual void Init()
        {
            _sceneInitializer.Init();
        }
    }
}
