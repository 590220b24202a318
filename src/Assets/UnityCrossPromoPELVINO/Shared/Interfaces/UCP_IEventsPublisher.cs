/*
 * Exposes PluginEventChanged; T must be UCP_EventArgsGeneric<UCP_IEventIdentifier> or derive from
 * it.
 */
using Assets.UnityCrossPromoPELVINO.Shared.Helpers;

namespace Assets.UnityCrossPromoPELVINO.Shared.Interfaces
{
    public interface UCP_IEventsPublisher<T> where T : UCP_EventArgsGeneric<UCP_IEventIdentifier>
    {
        event System.EventHandler<T> PluginEventChanged;
    }
}
