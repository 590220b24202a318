/*
 * Window visibility values: None, Visible or Invisible.
 */
namespace Assets.Scripts.TriggerSystems.EventMessage
{
    public enum WindowVisabilityState
    {
        None,
        Visible,
        Invisible
    }
}
