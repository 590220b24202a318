/*
 * Points the shared storage base at tutorials: static files come from
 * Resources/TutorialStaticData, and the encrypted state is saved as TutorialState.json in the
 * TutorialState folder.
 */
using Assets.Scripts.TutorialSystem;
using Assets.Scripts.TutorialSystem.Base;
using Assets.Scripts.TutorialSystem.StaticData;

namespace Assets.Scripts.StorageManager
{
    internal class TutorialStorage : BaseStorageManager<TutorialStaticData, StorageState>
    {
        public TutorialStorage()
        {
            StaticDataFolder = "TutorialStaticData";
            PersistantDataFolder = "TutorialData";
            PersistantStateFolder = "TutorialState";
            StateFileName = "TutorialState";
        }

        public static TutorialStorage Create()
        {
            return new TutorialStorage();
        }
    }
}
