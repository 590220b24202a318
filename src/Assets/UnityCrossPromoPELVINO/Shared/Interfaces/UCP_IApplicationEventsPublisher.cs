/*
 * Exposes ApplictaionEventChanged; T must be UCP_AppEventArgsGeneric<object> or derive from it.
 */
using Assets.UnityCrossPromoPELVINO.Shared.Helpers;
using System;

namespace Assets.UnityCrossPromoPELVINO.Shared.Interfaces
{
    public interface UCP_IApplicationEventsPublisher <T> where T : UCP_AppEventArgsGeneric<object>
    {
        event EventHandler<T> ApplictaionEventChanged;
    }
}
