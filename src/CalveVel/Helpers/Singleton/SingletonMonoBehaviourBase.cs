/*
 * Declares the Init and Dispose hooks that the singleton bases call when they adopt and tear down
 * an instance.
 */
using UnityEngine;

namespace CalveVel.Helpers.Singleton
{
    public abstract class SingletonMonoBehaviourBase : MonoBehaviour
    {
        public abstract void Init();
        public abstract void Dispose();
    }
}
