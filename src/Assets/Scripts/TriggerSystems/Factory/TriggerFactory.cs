/*
 * Builds the trigger controller and trigger manager. Each CreateTriggerManager call makes a new
 * manager, and each new manager subscribes itself to the global event bus.
 */
using Assets.Scripts.TriggerSystems.Base;

namespace Assets.Scripts.TriggerSystems.Factory
{
    public static class TriggerFactory
    {
        public static class Controllers
        {
            public static ITriggerController CreateTriggerController()
            {
                return new TriggerController();
            }

            public static ITriggerManager CreateTriggerManager()
            {
                return new TriggerManager();
            }
        }
        
    }
}
