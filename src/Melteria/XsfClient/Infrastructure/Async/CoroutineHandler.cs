// Stand-in for the game's missing CoroutineHandler: the component on which the XSF client runs its request coroutines.
using UnityEngine;

namespace Melteria.XsfClient.Infrastructure.Async
{
    /// <summary>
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
