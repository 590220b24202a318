/*
 * Subscribes to the publisher's ApplictaionEventChanged on construction and forwards each event's
 * type and object to the executor's DoWork. Destroy removes that subscription, so no further
 * events are forwarded.
 */
using Assets.UnityCrossPromoPELVINO.Interfaces;
using Assets.UnityCrossPromoPELVINO.Shared.Helpers;
using Assets.UnityCrossPromoPELVINO.Shared.Interfaces;

namespace Assets.UnityCrossPromoPELVINO.Infrastructure
{
  /// <summary>
  /// Consume event.
  /// </summary>
  public class UCP_Observer : UCP_IDestroy
  {
    readonly UCP_IApplicationEventsPublisher
      <UCP_AppEventArgsGeneric
        <object>> _publisher;

    readonly UCP_IApplicationActionsExecutor _actionStorage;

    public UCP_Observer(UCP_IApplicationEventsPublisher
      <UCP_AppEventArgsGeneric
        <object>> publisher,
      UCP_IApplicationActionsExecutor executor)
    {
      _publisher = publisher;
      _publisher.ApplictaionEventChanged += CallBackApplicationEvent;
      _actionStorage = executor;
    }

    private void CallBackApplicationEvent(object sender, UCP_AppEventArgsGeneric<object> e)
    {
      // Exceptions thrown by DoWork are not caught here.
      _actionStorage.DoWork(e.EventType, e.SomeObject);
    }

    /// <summary>
    /// Call this before discarding the observer; otherwise the publisher's handler list keeps it
    /// reachable and it keeps receiving events.
    /// </summary>
    public void Destroy()
    {
      _publisher.ApplictaionEventChanged -= CallBackApplicationEvent;
    }
  }
}
