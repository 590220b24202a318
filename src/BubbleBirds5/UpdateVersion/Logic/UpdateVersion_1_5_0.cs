/*
 * Migration step that overwrites the stored quest and inventory entries, each keyed by its
 * component's full type name, with empty strings, and then lets the base class signal completion.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using CalveVel.Profile;

namespace BubbleBirds5.UpdateVersion.Logic
{
    public sealed class UpdateVersion_1_5_0 : UpdateVersionManager
    {
        protected override void OnUpdateVersion()
        {
            ObscuredPrefs.SetString(typeof(QuestComponent).FullName, string.Empty);
            ObscuredPrefs.SetString(typeof(InventoryComponent).FullName, string.Empty);
            base.OnUpdateVersion();
        }
    }
}
