/*
 * Moves bonus-location progress from separate ObscuredPrefs keys into the current profile's
 * BonusLocation data during the version update, then runs the base update step. A missing key
 * falls back to zero, false or the current time.
 */
using BubbleBirds5.Controller;
using BubbleBirds5.Model.Profile;
using CodeStage.AntiCheat.ObscuredTypes;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.UpdateVersion.Logic
{
    public class UpdateVersion_1_8_2 : UpdateVersionManager
    {
        private const string KEY_INDEX_LOCATION = "BLIndexBonuseLocation";
        private const string KEY_LAST_COMPLETE_LEVEL = "BLLastCompleteLevel";
        private const string KEY_NUMBER_ITEMS = "BLNumberCollectItems";
        private const string KEY_NUM_CHEST = "BLNumberCurrentChest";
        private const string KEY_NUM_ENERGY = "BLNumberEnergy";
        private const string KEY_ENERGY_CHANGE_TIME = "BLEnergyChangeTime";
        private const string KEY_STARTED_TIMER = "BLIsWasStartedTimer";

        protected override void OnUpdateVersion()
        {
            Profile profile = PermanentSingleton<ProfileController>.Instance.Current;
            profile.BonusLocation.Location = ObscuredPrefs.GetInt(KEY_INDEX_LOCATION, 0);
            profile.BonusLocation.LevelByChain = ObscuredPrefs.GetInt(KEY_LAST_COMPLETE_LEVEL, 0);
            // LevelByPlayer is read from the same last-complete-level key as LevelByChain, so both
            // hold the same value after this step.
            profile.BonusLocation.LevelByPlayer = ObscuredPrefs.GetInt(KEY_LAST_COMPLETE_LEVEL, 0);
            profile.BonusLocation.Resources = ObscuredPrefs.GetInt(KEY_NUMBER_ITEMS, 0);
            profile.BonusLocation.Chest = ObscuredPrefs.GetInt(KEY_NUM_CHEST, 0);
            profile.BonusLocation.Energy = ObscuredPrefs.GetInt(KEY_NUM_ENERGY, 0);
            profile.BonusLocation.IsStarted = ObscuredPrefs.GetBool(KEY_STARTED_TIMER);

            // The stored energy time is parsed as a long and passed to DateTime.FromBinary. An
            // empty or missing string uses the current local time instead, so the energy timer
            // counts from the moment of migration.
            string resultDateTime = ObscuredPrefs.GetString(KEY_ENERGY_CHANGE_TIME);
            profile.BonusLocation.LastEnergyTime = !string.IsNullOrEmpty(resultDateTime)
                ? System.DateTime.FromBinary(System.Convert.ToInt64(resultDateTime))
                : System.DateTime.Now;

            // The base step runs only after every BonusLocation field has been filled.
            base.OnUpdateVersion();
        }
    }
}
