/*
 * Lets a caller start a Unity coroutine and get its handle.
 */
using System.Collections;
using UnityEngine;

namespace Assets.UnityCrossPromoPELVINO.Engine.MonoBehaviourTools
{
    public interface ICoroutine
    {
        Coroutine StartCoroutine(IEnumerator routine);
    }
}
