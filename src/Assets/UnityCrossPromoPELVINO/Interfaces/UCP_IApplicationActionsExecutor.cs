/*
 * Runs work for a client app event type and an untyped event identifier.
 */
using Assets.UnityCrossPromoPELVINO.Shared.Helpers;

namespace Assets.UnityCrossPromoPELVINO.Interfaces
{
    public interface UCP_IApplicationActionsExecutor
    {
        void DoWork(UCP_ClientAppEventEnum eventType, object eventIdentifier);
    }
}
