using UnityEngine;

namespace Melteria.XsfClient.Infrastructure.Async
{
    /// <summary>
    /// The component on which the XSF client runs its request coroutines.
    /// Hands out its own StartCoroutine, so the coroutines live as long as its GameObject.
    /// </summary>
    public class CoroutineHandler : MonoBehaviour, ICoroutineHandler
    {
        public CoroutineDelegate GetCoroutineStarter()
        {
            return StartCoroutine;
        }
    }
}
