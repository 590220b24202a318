/*
 * Downloads text content by URL. Load builds a request through the factory, subscribes this
 * instance to its Success and Error events, stores the caller's two callbacks in _requests keyed
 * by that request, and queues the request in storage. When the request finishes, the matching
 * handler unsubscribes itself, finds the callbacks by the sender, calls the right one with the
 * response text or error message, and removes the entry.
 */
using System;
using System.Collections.Generic;
using Melteria.XsfClient.Engine.RequestFactory;
using Melteria.XsfClient.Engine.Requests;
using Melteria.XsfClient.Engine.RequestsStorage;
using Melteria.XsfClient.Models.Response;
using Melteria.XsfClient.Models.Response.Error;
using Melteria.XsfClient.Modules;

namespace Melteria.XsfClient.Infrastructure.Loaders
{
    public sealed class ContentDownloader : IContentDownloader
    {
        private readonly IRequestFactory _requestFactory;
        private readonly IRequestStorage _requestStorage;
        private readonly Dictionary<IRequest, RequestInfo<string, string>> _requests;
        
        public ContentDownloader(IRequestFactory requestFactory, IRequestStorage requestStorage)
        {
            _requestFactory = requestFactory;
            _requestStorage = requestStorage;
            _requests = new Dictionary<IRequest, RequestInfo<string, string>>();
        }
        
        public void Load(string url, Action<string> onSuccess, Action<string> onError)
        {
            var request = _requestFactory.BuildRequest(url, null, null, false);
            request.Success += HandleSuccess;
            request.Error += HandleError;
            // The entry is stored before the request is queued so that either handler can find it.
            // Add throws if this request instance is already being tracked.
            _requests.Add(request, new RequestInfo<string, string>(onSuccess, onError));
            _requestStorage.EnqueueRequest(request);
        }

        private void HandleSuccess(object sender, ResponseSuccessEventArgs e)
        {
            var request = (IRequest) sender;
            request.Success -= HandleSuccess;
            var onSuccessAction = _requests[request].OnSuccess;
            onSuccessAction?.Invoke(e.ResponseText);
            _requests.Remove(request);
        }
        
        private void HandleError(object sender, ResponseErrorEventArgs e)
        {
            var request = (IRequest) sender;
            request.Error -= HandleError;
            var onErrorAction = _requests[request].OnError;
            onErrorAction?.Invoke(e.Error);
            _requests.Remove(request);
        }
    }
}
