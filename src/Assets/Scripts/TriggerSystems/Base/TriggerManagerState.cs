/*
 * Saved snapshot of completed trigger names plus the trigger controller's state.
 */
using System.Collections.Generic;

namespace Assets.Scripts.TriggerSystems.Base
{
    public class TriggerManagerState
    {
        public List<string> CompletedTriggerList;
        public TriggerControllerState TriggerControllerState;
    }
}
