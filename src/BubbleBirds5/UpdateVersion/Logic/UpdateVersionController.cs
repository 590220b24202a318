using System;
using System.Collections.Generic;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.UpdateVersion.Model;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile;
using UnityEngine;

namespace BubbleBirds5.UpdateVersion.Logic
{
    /// <summary>
    /// Runs, one after another, the profile migrations of every version between the version the
    /// profile was last saved with and this build's version, then records this build's version.
    /// A new profile (version 0.0.0.0) has nothing to migrate.
    /// </summary>
    public class UpdateVersionController : PermanentSingleton<UpdateVersionController>
    {
        private List<IUpdateVersionManager> _managers;
        private UpdateRewardData _reward;
        private int _index;
        private Action _onComplete;

        public void UpdateVersion(Action onComplete)
        {
            _onComplete = onComplete;
            _reward = new UpdateRewardData();
            _index = 0;

            var clientData = PermanentSingleton<ProfileController>.Instance.Current.ClientData;
            var fromVersion = clientData.LastVersion;
            var toVersion = new VersionData(BuildDataSettings.Get.bundleVersion);

            _managers = fromVersion == VersionData.empty
                ? new List<IUpdateVersionManager>()
                : new VersionUpdateData().GetUpdateManagerForVersions(fromVersion, toVersion);

            Debug.LogFormat("[{0}] UpdateVersion from {1} to {2}: {3} steps", GetType().Name, fromVersion.Value, toVersion.Value, _managers.Count);
            RunNextUpdate();
        }

        private void RunNextUpdate()
        {
            if (_index < _managers.Count)
            {
                var manager = _managers[_index];
                _index++;
                manager.MakeUpdate(_reward, RunNextUpdate);
                return;
            }

            OnCompleteUpdates();
        }

        /// <summary>
        /// Rewards the steps added are given once all steps have run.
        /// </summary>
        private void OnCompleteUpdates()
        {
            if (_reward.Rewards.Count > 0)
            {
                PermanentSingleton<RewardApplyController>.Instance.ApplyRewards(_reward.Rewards);
            }

            PermanentSingleton<ProfileController>.Instance.Current.ClientData.UpdateVersion(BuildDataSettings.Get.bundleVersion);

            var onComplete = _onComplete;
            _onComplete = null;
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }
}
