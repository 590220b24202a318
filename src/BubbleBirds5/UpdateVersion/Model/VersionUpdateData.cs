/*
 * Builds the registry of migration steps once, at construction, giving each step its version
 * through Init. GetUpdateManagerForVersions returns the steps whose version lies after fromVersion
 * and up to and including toVersion, in registration order. The same instances are handed out on
 * every call.
 */
using System.Collections.Generic;
using BubbleBirds5.UpdateVersion.Logic;
using CalveVel.Profile;

namespace BubbleBirds5.UpdateVersion.Model
{
    public class VersionUpdateData
    {
        private List<IUpdateVersionManager> _allUpdateManagers = new List<IUpdateVersionManager>();

        public VersionUpdateData()
        {
            InitData();
        }

        public List<IUpdateVersionManager> GetUpdateManagerForVersions(string fromVersion, string toVersion)
        {
            return GetUpdateManagerForVersions(new VersionData(fromVersion), new VersionData(toVersion));
        }

        public List<IUpdateVersionManager> GetUpdateManagerForVersions(VersionData fromVersion, VersionData toVersion)
        {
            var managersForVersion = new List<IUpdateVersionManager>();
            for (var i = 0; i < _allUpdateManagers.Count; i++)
            {
                var manager = _allUpdateManagers[i];
                // The lower bound is exclusive and the upper bound inclusive. From 1.5.0 to 1.5.3
                // this yields 1.5.1, 1.5.2 and 1.5.3; equal bounds yield an empty list.
                if (manager.Version > fromVersion && manager.Version <= toVersion)
                {
                    managersForVersion.Add(manager);
                }
            }

            return managersForVersion;
        }

        /// <summary>
        /// Steps are registered in ascending version order, so the filtered list comes out oldest
        /// first.
        /// </summary>
        private void InitData()
        {
            _allUpdateManagers.Clear();
            AddUpdateManager(new UpdateVersion_1_3_3(), "1.3.3");
            AddUpdateManager(new UpdateVersion_1_5_0(), "1.5.0");
            AddUpdateManager(new UpdateVersion_1_5_1(), "1.5.1");
            AddUpdateManager(new UpdateVersion_1_5_2(), "1.5.2");
            AddUpdateManager(new UpdateVersion_1_5_3(), "1.5.3");
            AddUpdateManager(new UpdateVersion_1_8_2(), "1.8.2");
            AddUpdateManager(new UpdateVersion_1_8_5(), "1.8.5");
        }

        private void AddUpdateManager(IUpdateVersionManager manager, string version)
        {
            manager.Init(version);
            _allUpdateManagers.Add(manager);
        }
    }
}
