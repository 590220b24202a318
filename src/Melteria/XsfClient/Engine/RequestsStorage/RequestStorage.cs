/*
 * Queues requests. On each Update tick it starts waiting requests and removes finished ones. The
 * in-progress count is rebuilt every tick by walking the list in order, so a waiting request
 * starts only while fewer than five requests before it in the list are uploading. The URL and POST
 * parameters of each request are logged just before it is sent.
 */
using System.Collections.Generic;
using System.Linq;
using Melteria.XsfClient.Engine.Requests;
using Melteria.XsfClient.Infrastructure;
using Melteria.XsfClient.Infrastructure.Logging;

namespace Melteria.XsfClient.Engine.RequestsStorage
{
    public class RequestStorage : IRequestStorage, IUpdatable
    {
        /// <summary>
        /// Example: five uploading requests followed by two waiting ones keep both waiting. Once
        /// one upload finishes and is removed on a later tick, the first waiting request starts.
        /// </summary>
        private const int MAX_REQUESTS_IN_PROGRESS = 5;
        private readonly List<IRequest> _requests = new List<IRequest>();

        private readonly ILogger _logger;


        public RequestStorage(ILogger logger)
        {
            _logger = logger;
        }

        public int QueueSize
        {
            get { return _requests.Count; }
        }


        public void EnqueueRequest(IRequest r)
        {
            // A null request is ignored.
            if (r == null)
            {
                return;
            }

            _requests.Add(r);
        }

        public void Update()
        {
            var requestsInProgress = 0;

            for (int i = 0; i < _requests.Count; i++)
            {
                IRequest request = _requests[i];

                switch (request.Status)
                {
                    case RequestStatus.None:
                    {
                        if (requestsInProgress < MAX_REQUESTS_IN_PROGRESS)
                        {
                            Log(request);
                            request.Send();
                            // A request takes a slot only if Send left it Uploading.
                            if (request.Status == RequestStatus.Uploading)
                            {
                                requestsInProgress++;
                            }
                        }

                        break;
                    }
                    case RequestStatus.Uploading:
                    {
                        requestsInProgress++;
                        break;
                    }
                    case RequestStatus.Finished:
                    {
                        // Removing the request shifts later items down, so i-- makes the loop
                        // visit the item that moved into this slot.
                        _requests.Remove(request);
                        i--;
                        break;
                    }
                }
            }
        }

        private void Log(IRequest request)
        {
            // Each parameter goes on its own line as "key: value". PostParams must be non-null
            // here.
            var postParams = string.Join("\n", request.PostParams.Select(x => x.Key + ": " + x.Value).ToArray());
            var log = request.Url + "\n" + postParams;
            _logger.Log(log);
        }
    }
}
