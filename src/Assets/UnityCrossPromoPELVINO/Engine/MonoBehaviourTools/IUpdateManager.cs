/*
 * Starts coroutines, accepts ICustomUpdatable components, and exposes its GameObject and a
 * settable IsClosedUpdate flag.
 */
using UnityEngine;

namespace Assets.UnityCrossPromoPELVINO.Engine.MonoBehaviourTools
{
    public interface IUpdateManager : ICoroutine
    {
        bool IsClosedUpdate { get; set; }
        void AddUpdatableComponent(ICustomUpdatable customUpdatable);

        GameObject GameObject { get; }
    }
}
