/*
 * A queue that takes built requests and reports how many are waiting.
 */
using Melteria.XsfClient.Engine.Requests;

namespace Melteria.XsfClient.Engine.RequestsStorage
{
    public interface IRequestStorage
    {
        void EnqueueRequest(IRequest request);

        int QueueSize { get; }
    }
}
