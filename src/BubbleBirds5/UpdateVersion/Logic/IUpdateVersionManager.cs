/*
 * Initialized with a version string, it exposes VersionData and applies an update reward, then
 * calls back.
 */
using System;
using BubbleBirds5.UpdateVersion.Model;
using CalveVel.Profile;

namespace BubbleBirds5.UpdateVersion.Logic {
    public interface IUpdateVersionManager {
        VersionData Version { get; }
        void Init(string version);

        void MakeUpdate(UpdateRewardData reward, Action onComplete);
    }
}
