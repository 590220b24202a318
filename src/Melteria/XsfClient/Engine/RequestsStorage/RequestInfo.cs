using System;

namespace Melteria.XsfClient.Engine.RequestsStorage
{
    /// <summary>
    /// The two callbacks kept for one request until its result arrives.
    /// </summary>
    public class RequestInfo<TSuccess, TError>
    {
        public RequestInfo(Action<TSuccess> onSuccess, Action<TError> onError)
        {
            OnSuccess = onSuccess;
            OnError = onError;
        }

        public Action<TSuccess> OnSuccess { get; private set; }

        public Action<TError> OnError { get; private set; }
    }
}
