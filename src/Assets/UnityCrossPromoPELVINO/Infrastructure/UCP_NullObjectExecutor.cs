/*
 * An executor whose DoWork does nothing, so events dispatched to it are silently dropped.
 */
using Assets.UnityCrossPromoPELVINO.Interfaces;
using Assets.UnityCrossPromoPELVINO.Shared.Helpers;

namespace Assets.UnityCrossPromoPELVINO.Infrastructure
{
  internal class UCP_NullObjectExecutor : UCP_IApplicationActionsExecutor
  {
    public void DoWork(UCP_ClientAppEventEnum eventType, object eventIdentifier)
    {
      
    }
  }
}
