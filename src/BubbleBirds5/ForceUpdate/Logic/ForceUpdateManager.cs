/*
 * Decides at startup whether to prompt the player to update the app, as one step of the
 * initializer sequence. Initialize checks the once-per-session flag, and GetStoreVersion builds
 * settings from a server config value: a JSON object with a "Current" version string and a
 * "ForceFor" array. OnCompleteGetStoreVersion compares versions, queues the popup through the show
 * queue when the running build is older, and then invokes the completion callback whether or not
 * it queued anything. When the queue grants its turn, the popup is marked mandatory if the running
 * version is listed in ForceFor. The update button opens the store and, after a short delay, hides
 * only a non-mandatory popup.
 */
using CalveVel.Helpers.Singleton;
using BubbleBirds5.Queue;
using BubbleBirds5.Controller;
using System;
using UnityEngine;
using System.Collections.Generic;
using BubbleBirds5.ForceUpdate.View;
using BubbleBirds5.ServerConfig.Logic;
using CalveVel.Profile;
using BubbleBirds5.Settings;
using Boomlagoon.JSON;

namespace BubbleBirds5.ForceUpdate.Logic
{
    /// <summary>
    /// Result of reading the update config. LastVersion starts as the running build's version, so
    /// when there is no config entry no popup is queued.
    /// </summary>
    public class ForceUpdateSettings
    {
        public VersionData LastVersion = null;
        public List<VersionData> ForceUpdateVersions = new List<VersionData>();
    }
    
	public class ForceUpdateManager : BubbleBirds5.Initializer.IInitializeItem
    {
        private const string CURRENT_VERSION = "Current";
        private const string FORCE_UPDATE_VERSION = "ForceFor";

        /// <summary>
        /// Static, so it is shared by every instance and stays set for the rest of the process once
        /// a popup has been shown.
        /// </summary>
        private static bool IsShowedForCurrentSession;

        protected VersionData _currentVersion;

        private Action _onComplete = null;
        
        private IServerConfigManager _configManager = null;

        private ForceUpdateSettings _updateData = null;

        private MonoBehaviour _behaviour = null;

        /// <summary>
        /// Ignores repeated taps on the update button while the delayed close is pending.
        /// </summary>
        private bool _blockBtn;


        public ForceUpdateManager(IServerConfigManager configManager, MonoBehaviour behaviour)
        {
            // Version of the running build, taken from build settings and compared against the
            // config's "Current" value.
            _currentVersion = new VersionData(BuildDataSettings.Get.bundleVersion);
            _configManager = configManager;
            _behaviour = behaviour;
        }

        /// <summary>
        /// The callback is called on both branches; on the check branch it is cleared after the
        /// call.
        /// </summary>
        public void Initialize(Action onComplete)
        {
            _onComplete = onComplete;
            if (IsCanShow())
            {
                CheckNewVersion();
            }
            else if (_onComplete != null)
            {
                _onComplete();
            }
        }

        public void Destroy()
        {
        }

        /// <summary>
        /// Virtual so a subclass can supply versions another way. This implementation runs
        /// synchronously and reads the server config.
        /// </summary>
        protected virtual void GetStoreVersion(Action<ForceUpdateSettings> onComplete)
        {
            ForceUpdateSettings settings = new ForceUpdateSettings();
            settings.LastVersion = _currentVersion;
            if (_configManager.Contain(GameplaySettings.Common.KeyForceUpdate))
            {
                string updateDataStr = _configManager.GetString(GameplaySettings.Common.KeyForceUpdate);
                ParseUpdateSettigs(updateDataStr, ref settings);
            }
            if (onComplete != null)
            {
                onComplete(settings);
            }
        }

        protected virtual bool IsCanShow() { return !IsShowedForCurrentSession; }

        private void ParseUpdateSettigs(string updateDataStr, ref ForceUpdateSettings settings)
        {
            if (!string.IsNullOrEmpty(updateDataStr))
            {
                // Every backslash is stripped before parsing, so escaped quotes in the config
                // value become plain quotes.
                updateDataStr = updateDataStr.Replace("\\", String.Empty);
                // A failure is only logged. Fields filled before it stay set, and if none were
                // filled, LastVersion keeps the running version and no popup follows.
                try
                {
                    JSONObject json = JSONObject.Parse(updateDataStr);

                    if (json.ContainsKey(CURRENT_VERSION))
                    {
                        string curVersionStr = json.GetString(CURRENT_VERSION);
                        settings.LastVersion = new VersionData(curVersionStr);
                    }

                    if (json.ContainsKey(FORCE_UPDATE_VERSION))
                    {
                        JSONArray updateVersion = json.GetArray(FORCE_UPDATE_VERSION);

                        // Each array entry is read as a string and becomes a version for which the
                        // popup is mandatory.
                        foreach (JSONValue str in updateVersion)
                        {
                            VersionData version = new VersionData(str.Str);
                            settings.ForceUpdateVersions.Add(version);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogErrorFormat("Error parse update data: {0}", ex.Message);
                }
            }
        }

        private void CheckNewVersion()
        {
            GetStoreVersion(OnCompleteGetStoreVersion);
        }

        private void OnCompleteGetStoreVersion(ForceUpdateSettings storeVersion)
        {
            _updateData = storeVersion;
            // Relies on VersionData's < operator. An equal or newer running build skips the popup
            // but still completes.
            if (_currentVersion < storeVersion.LastVersion)
            {
                ShowViewForceUpdate();
            }
            if (_onComplete != null)
            {
                _onComplete();
                _onComplete = null;
            }
        }

        private void ShowViewForceUpdate()
        {
            // Registered under a fixed key with priority 101; OnHideView completes the same key so
            // the queue can move on.
            PermanentSingleton<ShowQueueController>.Instance.RegisterItem("keyQueueForceUpdate", OnCanShowView, 101, null);
        }

        private void OnCanShowView(object obj)
        {
            // Set when the popup actually gets its turn, not when it is queued.
            IsShowedForCurrentSession = true;

            ForceUpdateView view = Singleton<UIController>.Instance.Get<ForceUpdateView>();

            if (view != null)
            {
                var forceUpdate = false;

                var forceUpdateVersions = _updateData.ForceUpdateVersions;

                if (forceUpdateVersions != null && forceUpdateVersions.Count > 0)
                {
                    // Compares each listed version with the running version using ==; the popup is
                    // mandatory only on a match.
                    forceUpdate =
                        _updateData.ForceUpdateVersions.Find(
                            x => x == _currentVersion) != null;
                }

                // OnHide is forwarded so that hiding the popup releases the show queue.
                view.Show(new ForceUpdateView.ShowParams {IsForceUpdate = forceUpdate, OnUpdateVersion = OnUpdateVersion, OnHide = OnHideView});
            }
        }
        
        private void OnHideView()
        {
            PermanentSingleton<ShowQueueController>.Instance.CompletedItem("keyQueueForceUpdate");
        }

        /// <summary>
        /// The store address opened here is fixed in code, not read from config.
        /// </summary>
        private void OnUpdateVersion()
        {
            if (_blockBtn)
            {
                return;
            }

            _blockBtn = true;
            Application.OpenURL("http://play.google.com/store/apps/details?id=com.melteria.bbv");
            _behaviour.StartCoroutine(WaitBeforeCloseWindow());
        }

        private System.Collections.IEnumerator WaitBeforeCloseWindow()
        {
            // Short wait after opening the store before hiding an optional popup; a mandatory one
            // stays shown. The button unblocks only after that.
            yield return new WaitForSeconds(.3f);

            ForceUpdateView view = Singleton<UIController>.Instance.Get<ForceUpdateView>();
            // A null ForceUpdateVersions list counts as not mandatory.
            if (view != null && (_updateData.ForceUpdateVersions == null || _updateData.ForceUpdateVersions.Find(x => x == _currentVersion) == null))
            {
                view.Hide();
            }
            _blockBtn = false;
        }
	}
}
