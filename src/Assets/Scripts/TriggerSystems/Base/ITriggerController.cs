/*
 * Registers and removes trigger static data, exports its state, and raises an event carrying the
 * static data of a completed trigger.
 */
using System;

namespace Assets.Scripts.TriggerSystems.Base
{
    public interface ITriggerController
    {
        void RegisterTrigger(StaticData.TriggerStaticData triggerStaticData);
        void RemoveTrigger(StaticData.TriggerStaticData triggerStaticData);
        TriggerControllerState GetState();
        event Action<StaticData.TriggerStaticData> OnTriggerCompletedEvent;
    }
}
