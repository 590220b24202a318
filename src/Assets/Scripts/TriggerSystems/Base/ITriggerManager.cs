/*
 * Trigger manager contract: Init, plus Pause from IApplicationPauseable.
 */
using Assets.Scripts.Core.Interfaces;

namespace Assets.Scripts.TriggerSystems.Base
{
    public interface ITriggerManager : IApplicationPauseable
    {
        void Init();
    }
}
