/*
 * Points the shared storage base at triggers: static files come from Resources/TriggerStaticData,
 * and the encrypted state is saved as TriggerState.json in the TriggerState folder.
 */
using Assets.Scripts.TriggerSystems;
using Assets.Scripts.TriggerSystems.Base;
using Assets.Scripts.TriggerSystems.StaticData;

namespace Assets.Scripts.StorageManager
{
    internal class TriggerStorage : BaseStorageManager<TriggerStaticData, TriggerManagerState>
    {
        public TriggerStorage()
        {
            StaticDataFolder = "TriggerStaticData";
            PersistantDataFolder = "TriggerData";
            PersistantStateFolder = "TriggerState";
            StateFileName = "TriggerState";
        }

        public static TriggerStorage Create()
        {
            return new TriggerStorage();
        }
    }
}
