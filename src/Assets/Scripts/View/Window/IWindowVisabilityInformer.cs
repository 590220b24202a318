/*
 * Reports the visibility state of a window chosen by the WindowType enum defined alongside.
 */
using Assets.Scripts.TriggerSystems.EventMessage;

namespace Assets.Scripts.View.Window
{
    public interface IWindowVisabilityInformer
    {
        WindowVisabilityState GetWindowVisabilityState(WindowType windowType);
    }

    public enum WindowType
    {
        Undefined,
        QuestNewsWindow,
        QuestWindow,
        ChestRewardWindow
    }
}
