/*
 * Migration step that resets quest data and removes four meta-map tutorial entries from the
 * current profile before signalling completion.
 */
using BubbleBirds5.Controller;
using BubbleBirds5.Model.Profile;
using CalveVel.Helpers.Singleton;
using CodeStage.AntiCheat.ObscuredTypes;
using CalveVel.Profile;

namespace BubbleBirds5.UpdateVersion.Logic
{
    public sealed class UpdateVersion_1_5_1 : UpdateVersionManager
    {
        protected override void OnUpdateVersion()
        {
            Profile curProfile = PermanentSingleton<ProfileController>.Instance.Current;

            ObscuredPrefs.SetString(typeof(QuestComponent).FullName, string.Empty);
            ObscuredPrefs.SetString(typeof(InventoryComponent).FullName, string.Empty);
            // Both prefs entries are emptied, but only the quest component of the loaded profile
            // is also cleared; the inventory component is reset only in prefs here.
            curProfile.Quests.ClearComponent();

            // Each call reads Current from the singleton again instead of using curProfile.
            PermanentSingleton<ProfileController>.Instance.Current.Tutorial.RemoveTutorial("TutorialMetaMap_01");
            PermanentSingleton<ProfileController>.Instance.Current.Tutorial.RemoveTutorial("TutorialMetaMap_02");
            PermanentSingleton<ProfileController>.Instance.Current.Tutorial.RemoveTutorial("TutorialMetaMap_03");
            PermanentSingleton<ProfileController>.Instance.Current.Tutorial.RemoveTutorial("TutorialMetaMap_04");

            base.OnUpdateVersion();
        }
    }
}
