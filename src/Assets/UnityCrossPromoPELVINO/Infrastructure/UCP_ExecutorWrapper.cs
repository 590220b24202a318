/*
 * Forwards DoWork to an inner executor: the given one, or, when isNullObjectExecutor is true, a
 * UCP_NullObjectExecutor that ignores all events.
 */
using Assets.UnityCrossPromoPELVINO.Interfaces;
using Assets.UnityCrossPromoPELVINO.Shared.Helpers;

namespace Assets.UnityCrossPromoPELVINO.Infrastructure
{
  internal class UCP_ExecutorWrapper : UCP_IApplicationActionsExecutorWrapper
    , UCP_IApplicationActionsExecutor
  {
    private readonly UCP_IApplicationActionsExecutor _executor;
    
    internal UCP_ExecutorWrapper(UCP_IApplicationActionsExecutor actionExecutor, bool isNullObjectExecutor = false)
    {
      // In this case the passed actionExecutor is not stored at all.
      if (isNullObjectExecutor == true)
      {
        _executor = new UCP_NullObjectExecutor();
        return;
      }
      
      _executor = actionExecutor;
    }
    
    public void DoWork(UCP_ClientAppEventEnum eventType, object eventIdentifier)
    {
      _executor.DoWork(eventType, eventIdentifier);
    }
  }
}
