/*
 * Stores map layouts in a ScriptableObject asset and copies them to and from live LocationControl
 * objects. The asset is loaded lazily from Resources and shared through Instance. SaveLocation
 * reads a location's name, start level index, local position, widget size and every level's ID,
 * number and local position into a record. LoadLocation finds the record with the same name, or
 * builds a 20-level default when there is none. It then writes the record back to the control,
 * growing or shrinking the control's level list to match and placing each level.
 */
using BubbleBirds5.View.Map.Controls;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BubbleBirds5.View.Map.Constructor
{
    /// <summary>
    /// CreateAssetMenu lets the asset be made from the editor's Assets menu; Instance only finds it
    /// if it sits at RESOURCES_PATH inside a Resources folder.
    /// </summary>
    [CreateAssetMenu]
    public class LocationControlsConstructor : ScriptableObject
    {
        #region FIELDS

        /// <summary>
        /// Path relative to a Resources folder, without file extension, as Resources.Load expects.
        /// </summary>
        public const string RESOURCES_PATH = @"ScriptableObjects\LocationControlsConstructor";
        /// <summary>
        /// Number of levels CreateDefaultLocationData generates for a location that has no saved
        /// record.
        /// </summary>
        public const int DEFAULT_LEVELS_COUNT = 20;
        public const int DEFAULT_START_LEVEL_INDEX = 1;

        /// <summary>
        /// Cache for Instance; stays null until a load succeeds.
        /// </summary>
        private static LocationControlsConstructor _instance;

        /// <summary>
        /// Prefab cloned by CheckLevelControlsCount when a location has fewer level controls than
        /// its record.
        /// </summary>
        [SerializeField]
        private LevelControl _xhdLevelControlSample;

        /// <summary>
        /// Saved layouts, matched to controls by Name; when null, both SaveLocation and
        /// LoadLocation do nothing.
        /// </summary>
        [SerializeField]
        private List<LocationControlData> _xhdLocations;

        [SerializeField]
        private List<ComingSoonData> _xhdComingSoons;

        #endregion


        #region PROPERTIES

        public static LocationControlsConstructor Instance
        {
            // If the asset is missing, Resources.Load yields null, nothing is cached and the next
            // access tries again.
            get { return _instance ?? (_instance = Resources.Load(RESOURCES_PATH) as LocationControlsConstructor); }
        }

        #endregion


        #region PUBLIC API

        /// <summary>
        /// Overwrites or adds the record for this location. Only local positions are stored, so a
        /// record is only meaningful under the same parent hierarchy.
        /// </summary>
        public void SaveLocation(LocationControl locationControl)
        {
            var locationsDatas = _xhdLocations;
            if (locationsDatas != null)
            {
                // The existing record is fetched before removal so it is reused and any field not
                // set below, such as CountLevels, keeps its old value.
                var locationData = locationsDatas.Find(x => x.Name.Equals(locationControl.LocationName))
                    ?? new LocationControlData();
                // Removes every record with this name, so duplicates collapse into one; the saved
                // record is re-added at the end of the list, which changes list order.
                locationsDatas.RemoveAll(x => x.Name.Equals(locationControl.LocationName));

                var levels = locationControl.Levels;
                var levelsDatas = new List<LevelControlData>(levels.Count);
                foreach (var item in levels)
                {
                    var levelData = new LevelControlData();

                    levelData.Id = item.ID;
                    levelData.LevelNumber = item.LevelNumber;
                    levelData.Position = item.transform.localPosition;

                    levelsDatas.Add(levelData);
                }

                locationData.Name = locationControl.LocationName;
                locationData.StartLevelIndex = locationControl.StartLevelIndex;
                locationData.Position = locationControl.CachedTransform.localPosition;
                locationData.WidjetHeight = locationControl.CachedUiWidjet.height;
                locationData.WidjetWidth = locationControl.CachedUiWidjet.width;
                locationData.LevelsData = levelsDatas;

                locationsDatas.Add(locationData);
            }
        }

        /// <summary>
        /// When a record's level count differs from the control's, the control's level list is
        /// resized to match before each level is positioned.
        /// </summary>
        public void LoadLocation(LocationControl locationControl)
        {
            var locationsDatas = _xhdLocations;
            if (locationsDatas != null)
            {
                var locationData = locationsDatas.Find(x => x.Name.Equals(locationControl.LocationName));
                if (locationData == null)
                {
                    // The fallback record is named after the GameObject's name rather than
                    // LocationName and is not added to _xhdLocations; it is only stored by a later
                    // SaveLocation.
                    locationData = CreateDefaultLocationData(locationControl.name);
                    // Copies the control's current position and widget size into the default so
                    // that applying it below leaves them unchanged.
                    locationData.Position = locationControl.CachedTransform.localPosition;
                    locationData.WidjetWidth = locationControl.CachedUiWidjet.width;
                    locationData.WidjetHeight = locationControl.CachedUiWidjet.height;
                }

                if (locationData != null)
                {
                    locationControl.StartLevelIndex = locationData.StartLevelIndex;
                    locationControl.CachedTransform.localPosition = locationData.Position;
                    locationControl.CachedUiWidjet.width = locationData.WidjetWidth;
                    locationControl.CachedUiWidjet.height = locationData.WidjetHeight;

                    var controls = locationControl.Levels;
                    var datas = locationData.LevelsData;
                    // After this call the list returned by Levels has exactly datas.Count entries,
                    // so the indexed loop below stays in range.
                    CheckLevelControlsCount(controls, datas.Count);

                    var levelsParent = locationControl.LevelContainer.transform;
                    for (int i = 0; i < datas.Count; i++)
                    {
                        SetUpLevelControl(datas[i], controls[i], levelsParent);
                    }
                }
            }
        }

        public void SaveComingSoon(CommingsSoonView comingSoonView)
        {

        }

        public void LoadComingSoon(CommingsSoonView comingSoonView)
        {

        }

        #endregion


        #region INTERNALS

        /// <summary>
        /// Resizes controls in place to targetCount. For example, 23 controls with a target of 20
        /// removes index 20 three times, dropping the last three; 18 controls adds two sample
        /// clones.
        /// </summary>
        private void CheckLevelControlsCount(List<LevelControl> controls, int targetCount)
        {
            var controlsCount = controls.Count;
            if (controlsCount > targetCount)
            {
                var count = targetCount;
                do
                {
                    var instance = controls[count];
                    if (instance != null)
                    {
                        // Null entries are removed without a Destroy call; Unity defers the actual
                        // destruction until the end of the frame.
                        Destroy(instance.gameObject);
                    }

                    controls.Remove(instance);
                } while (controls.Count > targetCount);
            }
            else if (controlsCount < targetCount)
            {
                var sample = _xhdLevelControlSample;
                do
                {
                    // New clones have no parent yet; SetUpLevelControl reparents them under the
                    // level container.
                    var instance = Instantiate(sample);
                    controls.Add(instance);
                } while (controls.Count < targetCount);
            }
        }

        /// <summary>
        /// Places one level control under parent at its saved local position and copies its number
        /// and ID.
        /// </summary>
        private void SetUpLevelControl(LevelControlData from, LevelControl to, Transform parent)
        {
            var tr = to.transform;

            // Assigning parent keeps the world pose, so local position, scale and rotation are
            // reset afterwards to make the saved local values apply.
            tr.parent = parent;
            tr.localPosition = from.Position;
            tr.localScale = Vector3.one;
            tr.localRotation = Quaternion.identity;

            to.LevelNumber = from.LevelNumber;
            to.ID = from.Id;
            // Naming the GameObject after the ID makes each level identifiable in the hierarchy.
            to.gameObject.name = from.Id;
        }

        /// <summary>
        /// Builds 20 levels numbered 1 to 20, with IDs padded to three digits, e.g. level 7 gets
        /// "Level 007"; level positions are left at their defaults.
        /// </summary>
        private static LocationControlData CreateDefaultLocationData(string locationName)
        {
            var list = new List<LevelControlData>(DEFAULT_LEVELS_COUNT);
            for (int i = 0; i < DEFAULT_LEVELS_COUNT; i++)
            {
                var levelData = new LevelControlData();

                var levelNumber = 1 + i;
                levelData.LevelNumber = levelNumber;
                levelData.Id = String.Format("Level {0}", levelNumber.ToString("000"));

                list.Add(levelData);
            }

            return new LocationControlData
            {
                Name = locationName,
                CountLevels = DEFAULT_LEVELS_COUNT,
                StartLevelIndex = DEFAULT_START_LEVEL_INDEX,
                LevelsData = list,
            };
        }

        /// <summary>
        /// Returns a record for planetName with an empty sprite list.
        /// </summary>
        private static ComingSoonData CreateDefaultComingSoonData(string planetName)
        {
            return new ComingSoonData
            {
                PlanetName = planetName,
                SpritesData = new List<SpriteData>()
            };
        }

        #endregion
    }
}
