/*
 * Points the shared storage base at chests: static files come from Resources/ChestStaticData, and
 * the encrypted state is saved as ChestState.json in the ChestState folder.
 */
using Assets.Scripts.Chests;
using Assets.Scripts.Chests.StaticData;

namespace Assets.Scripts.StorageManager
{
    internal class ChestStorage : BaseStorageManager<ChestStaticData, ChestManagerStorageState>
    {
        public ChestStorage()
        {
            StaticDataFolder    = "ChestStaticData";
            PersistantDataFolder = "ChestData";
            PersistantStateFolder   = "ChestState";
            StateFileName = "ChestState";
        }

        public static ChestStorage Create()
        {
            return new ChestStorage();
        }
    }
}
