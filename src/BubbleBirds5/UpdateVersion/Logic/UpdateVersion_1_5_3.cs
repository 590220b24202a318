/*
 * Migration step that empties the stored quest and inventory entries and also clears both
 * components of the loaded profile. It then removes four meta-map tutorial entries and signals
 * completion.
 */
using BubbleBirds5.Controller;
using BubbleBirds5.Model.Profile;
using CalveVel.Helpers.Singleton;
using CodeStage.AntiCheat.ObscuredTypes;
using CalveVel.Profile;

namespace BubbleBirds5.UpdateVersion.Logic
{
    public sealed class UpdateVersion_1_5_3 : UpdateVersionManager
    {
        protected override void OnUpdateVersion()
        {
            Profile curProfile = PermanentSingleton<ProfileController>.Instance.Current;

            // The prefs entries are keyed by each component's full type name.
            ObscuredPrefs.SetString(typeof(QuestComponent).FullName, string.Empty);
            ObscuredPrefs.SetString(typeof(InventoryComponent).FullName, string.Empty);
            curProfile.Quests.ClearComponent();
            // Unlike the 1.5.1 step, the in-memory inventory is cleared here too, not just its
            // prefs entry.
            curProfile.Inventory.ClearComponent();

            // Each call reads Current from the singleton again rather than using curProfile.
            PermanentSingleton<ProfileController>.Instance.Current.Tutorial.RemoveTutorial("TutorialMetaMap_01");
            PermanentSingleton<ProfileController>.Instance.Current.Tutorial.RemoveTutorial("TutorialMetaMap_02");
            PermanentSingleton<ProfileController>.Instance.Current.Tutorial.RemoveTutorial("TutorialMetaMap_03");
            PermanentSingleton<ProfileController>.Instance.Current.Tutorial.RemoveTutorial("TutorialMetaMap_04");

            base.OnUpdateVersion();
        }
    }
}
