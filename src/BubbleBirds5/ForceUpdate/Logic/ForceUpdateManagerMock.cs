/*
 * Test variant of the update manager that ignores the server config and the once-per-session flag.
 * It reports a store version whose first component is one higher than the running build's, with
 * the rest zero.
 */
using System;

using Boomlagoon.JSON;

using UnityEngine;

using BubbleBirds5.Initializer;
using BubbleBirds5.ServerConfig.Logic;
using BubbleBirds5.Settings;
using CalveVel.Profile;

namespace BubbleBirds5.ForceUpdate.Logic
{
    public class ForceUpdateManagerMock : ForceUpdateManager
    {

        public ForceUpdateManagerMock(IServerConfigManager configManager, MonoBehaviour behaviour) 
            : base(configManager, behaviour)
        {}

        protected override void GetStoreVersion(Action<ForceUpdateSettings> onComplete)
        {
            ForceUpdateSettings settings = new ForceUpdateSettings();
            // Example: a running version starting with 2 yields 3.0.0.0. ForceUpdateVersions stays
            // empty, so the popup is never mandatory here.
            settings.LastVersion = new VersionData(_currentVersion.GetVersions[0] + 1, 0, 0, 0);
            if (onComplete != null)
            {
                onComplete(settings);
            }
        }

        protected override bool IsCanShow() { return true; }

    }
}
