/*
 * Runs one version-migration step and records which version it belongs to. MakeUpdate stores the
 * reward collector and the completion callback, then calls the overridable OnUpdateVersion; the
 * base implementation only fires that callback. Subclasses do their migration work first and then
 * call base, so completion is signalled last. AddReward writes into the stored reward, so it only
 * works after MakeUpdate has run. Version stays null until Init is called.
 */
using System;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.UpdateVersion.Model;
using CodeStage.AntiCheat.ObscuredTypes;
using CalveVel.Profile;

namespace BubbleBirds5.UpdateVersion.Logic
{
    public class UpdateVersionManager : UnityEngine.Object, IUpdateVersionManager
    {
        private Action _onComplete;
        private UpdateRewardData _curReward;
        private VersionData _Version;

        public VersionData Version
        {
            get { return _Version; }
        }

        public void Init(string version)
        {
            _Version = new VersionData(version);
        }

        public void MakeUpdate(UpdateRewardData reward, Action onComplete)
        {
            _curReward = reward;
            _onComplete = onComplete;
            OnUpdateVersion();
        }

        protected void AddReward(BaseReward reward)
        {
            _curReward.AddReward(reward);
        }

        /// <summary>
        /// An override that neither calls base nor calls OnCompletedUpdate leaves the completion
        /// callback unfired.
        /// </summary>
        protected virtual void OnUpdateVersion()
        {
            OnCompletedUpdate();
        }

        protected void OnCompletedUpdate()
        {
            if (_onComplete != null)
            {
                _onComplete();
            }
        }
    }
}
