/*
 * Plain data holders: a snapshot of pending trigger names built by TriggerController.GetState, and
 * a list of trigger names.
 */
using System.Collections.Generic;

namespace Assets.Scripts.TriggerSystems.Base
{
    public class TriggerControllerState
    {
        public readonly List<string> TriggersInProcessingList;

        public TriggerControllerState(List<string> triggersInProcessingList)
        {
            // Keeps the caller's list itself rather than a copy.
            TriggersInProcessingList = triggersInProcessingList;
        }
    }

    public class PreloadedTriggers
    {
        public List<string> PreloadedTriggerList;
    }
}
