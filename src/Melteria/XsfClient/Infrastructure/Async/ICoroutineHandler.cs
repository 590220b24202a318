/*
 * Hands callers a delegate that starts a Unity coroutine from an IEnumerator and returns its
 * Coroutine handle.
 */
using System.Collections;
using UnityEngine;

namespace Melteria.XsfClient.Infrastructure.Async
{
    public interface ICoroutineHandler
    {
        CoroutineDelegate GetCoroutineStarter();
    }

    public delegate Coroutine CoroutineDelegate(IEnumerator routine);
}
