/*
 * Holds the player's profile through an IProfileManager created in Init, saves it locally on pause
 * and quit, and runs the initial load and the Facebook connect flow. Both flows end in
 * TimeCallback, which builds map progress from the fetched time, raises ProfileChanged and invokes
 * the Action<Profile> that was passed along as the tag object. When loading, that tag is the
 * caller's callback. When connecting, it is DelayedCallBack, so the result then goes through
 * FinalCallback, which may grant energy, hides the loading screen and passes the profile to the
 * callback stored by ConnectFB. The connect steps are chained through global events, a coroutine
 * and manager callbacks, each starting the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BubbleBirds5.GPGS;
using BubbleBirds5.Logger;
using BubbleBirds5.Model.Profile;
using BubbleBirds5.Model.Tutorial;
using BubbleBirds5.Settings;
using BubbleBirds5.View.Helpers;
using CodeStage.AntiCheat.ObscuredTypes;
using CalveVel.Analitycs;
using CalveVel.Helpers.Network;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.Time;
using CalveVel.Model.GamePurchases;
using CalveVel.Profile;
using CalveVel.Tutorial;
using CalveVel.Users;

namespace BubbleBirds5.Controller
{
    public class ProfileController : PermanentSingleton<ProfileController>
    {
        public event System.Action<Profile> ProfileChanged;

        private const string FB_CONNECTED_DESCRIPTION_KEY = "CommonView/FB_connected";

        public Profile Current
        {
            // Null until Init has created the profile manager.
            get { return _currentProfileManager != null ? _currentProfileManager.Current : null; }
        }

        /// <summary>
        /// Manager all about save/load profile
        /// </summary>
        private IProfileManager _currentProfileManager;

        /// <summary>
        /// GooglePlayGames manager
        /// </summary>
        private IPlayGameManager _playGameManager;

        /// <summary>
        /// Stored callback for after connect
        /// </summary>
        private System.Action<Profile> _storedCallback;

        /// <summary>
        /// Stored all changed for after connect profile
        /// </summary>
        private Profile _receivedProfile;

        /// <summary>
        /// Set by ConnectFB and consumed by FinalCallback to grant energy after a Facebook connect.
        /// </summary>
        private bool _refillEnergy = false;

        private Melteria.Logger.Logic.LogProvider.CustomLogProvider _logger;

        /// <summary>
        /// The logger is assigned first because the methods here log through it.
        /// </summary>
        public override void Init()
        {
            _logger = LoggerController.Instance.Logger;
            _logger.LogFormat(this, "Init");
            base.Init();

            _currentProfileManager = new ProfileManager();
        }

        /// <summary>
        /// Raises ProfileChanged by hand without loading or changing anything.
        /// </summary>
        public void Test_SendProfileChanged()
        {
            if (ProfileChanged != null)
                ProfileChanged(Current);
        }

        public void SaveProfileLocally()
        {
            _logger.LogFormat(this, "SaveProfileLocally");
            // Progress is validated before every local save, including the saves triggered by
            // pause and quit.
            ValidateProfileProgress();
            _currentProfileManager.SaveProfileLocaly();
        }

        /// <summary>
        /// The caller's callback travels as the tag and is invoked by TimeCallback once the time
        /// has been fetched.
        /// </summary>
        public void LoadMainProfile(System.Action<Profile> callback)
        {
            _logger.LogFormat(this, "LoadProfile");
            _currentProfileManager.LoadProfile(LoadMainProfileCallback, callback);
        }

        public void DeleteProfile()
        {
            _logger.LogFormat(this, "ProfileController delete all playerprefs");
            // Wipes stored prefs through ObscuredPrefs.DeleteAll; the in-memory Current profile is
            // not touched here.
            ObscuredPrefs.DeleteAll();
        }

        public void ConnectFB(System.Action<Profile> callback, string placeFrom)
        {
            _logger.LogFormat(this, "ProfileController", "ConnectFB {0} > {1}", placeFrom, callback);
            // The callback is stored before the network check so both the connect path and the
            // no-internet popup can answer it.
            _storedCallback = callback;
            if (PermanentSingleton<XSFNetworkManager>.Instance.IsNetworkAvailable)
            {
                // The energy grant is armed for every caller except the refill-energy popup.
                _refillEnergy = !placeFrom.Equals("RefillEnergyPopup");
                var report = new GlobalEvents.GE_Common.ClearBundleMaterial();
                // Connecting continues only once the ClearBundleMaterial event completes.
                report.onComplete = DelayedConnect;
                GlobalEvents.GEvents.Report(report, null);
                PermanentSingleton<global::Controller.AnalyticsController>.Instance.LogFacebookConnectPresented(placeFrom);
            }
            else
            {
                // Offline, the popup's close handler answers the stored callback with null.
                MessageBox.Show(GameplaySettings.Messages.PleaseConnectToInternet, MessageBox.ShowType.onTop, MessageBox.MessageBoxIcon.Error,
                    MessageBox.MessageBoxButtons.Ok, InvokeNullCallback, null, MessageBox.ErrorPopupType.NoInternet);
            }
        }

        private void LoadMainProfileCallback(ProfileEntity profileEntity, object tagObj)
        {
            _logger.LogFormat(this, "LoadProfileCallback");
            SetHandlers();
            // The tag still holds the caller's callback and is forwarded unchanged.
            PermanentSingleton<TimeManager>.Instance.GetTime(TimeCallback, tagObj);
        }

        private void OnApplicationQuit()
        {
            _logger.LogFormat(this, "OnApplicationQuit");
            SaveProfileLocally();
        }

        private void OnApplicationPause(bool paused)
        {
            _logger.LogFormat(this, "OnApplicationPause({0})", paused);
            // Saves only when the app is paused, not when it resumes.
            if (paused)
                SaveProfileLocally();
        }

        private void SetHandlers()
        {
            _logger.LogFormat(this, "SetHandlers");
        }

        private void InvokeNullCallback(MessageBox.DialogResult arg1, object arg2)
        {
            if (_storedCallback != null)
            {
                _storedCallback(null);
                // Cleared after use so the same callback is not answered twice.
                _storedCallback = null;
            }
        }

        private void DelayedConnect()
        {
            _logger.LogFormat(this, "DelayedConnect");
            // The loading screen shown here is hidden in FinalCallback.
            CalveVel.Controller.LoadingController.Instance.Show("ProfileController", "DelayedConnect", true);
            StartCoroutine(ConnectFbCoroutine(DelayedCallBack));
        }

        private void DelayedCallBack(Profile profile)
        {
            _logger.LogFormat(this, "DelayedCallBack");
            _receivedProfile = profile;

            FinalCallback();
        }

        private void FinalCallback()
        {
            _logger.LogFormat(this, "FinalCallback");

            // Energy is granted only when armed and the connect produced a Facebook user;
            // resetting the flag keeps it from firing again on the next connect.
            if(_refillEnergy &&  Current.User.Type == UserType.Facebook)
            {
                // The gold balance and AnalyticsEnergy are read before ApplyReward adds 5 energy,
                // and both values go into the currency balance event.
                var coinsBefore = ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value;
                int energyAmount = BubbleBirds5.Energy.Logic.EnergyController.Instance.AnalyticsEnergy;
                RewardApplier.Default.ApplyReward(CalveVel.Model.Rewards.EnergyReward.Create(5));
                Analytics.AnalyticEventLogger.LogCurrencyBalanceEvent(CalveVel.Analitycs.EventConsts.CurrencyBalanceEvent.CurrencyType.energy,
                                                        CalveVel.Analitycs.EventConsts.CurrencyBalanceEvent.BalanceType.income,
                                                        CalveVel.Analitycs.EventConsts.CurrencyBalanceEvent.SourceType.purchase, (int)coinsBefore, energyAmount);
                _refillEnergy = false;
            }

            CalveVel.Controller.LoadingController.Instance.Hide("ProfileController", "FinalCallback");

            var report = new GlobalEvents.GE_Common.RecoveryBundleMaterial();
            // The stored callback runs only after RecoveryBundleMaterial completes, pairing with
            // the ClearBundleMaterial step in ConnectFB.
            report.onComplete = () =>
            {
                if (_storedCallback != null)
                    _storedCallback(_receivedProfile);
            };
            GlobalEvents.GEvents.Report(report, null);
        }

        private IEnumerator ConnectFbCoroutine(System.Action<Profile> callback)
        {
            _logger.LogFormat(this, "ConnectFbCoroutine");
            // Defers the manager's connect call to the end of the frame in which the loading
            // screen was requested.
            yield return new UnityEngine.WaitForEndOfFrame();
            _currentProfileManager.ConnectFB(ConnectFBCallback, callback);
        }

        private void ConnectFBCallback(Profile profileEntity, object objTag)
        {
            _logger.LogFormat(this, "ConnectFBCallback");
            // A profile that did not come back as a Facebook user skips the reward and user lookup
            // and goes straight to the time fetch.
            if (profileEntity.User.Type == UserType.Facebook)
            {
                // The 150-coin reward with its localized description is applied only when the
                // manager reports an initial profile.
                if (_currentProfileManager.IsInitialProfile())
                {
                    var rewards = new List<Controller.Shop.BaseReward>();
                    rewards.Add(new Controller.Shop.BaseReward(Controller.Shop.TypeReward.Coins, 150));
                    var description = I2.Loc.ScriptLocalization.Get(FB_CONNECTED_DESCRIPTION_KEY);
                    Controller.Shop.RewardApplyController.Instance.ApplyRewards(rewards,
                        new Controller.Shop.InfoApplyReward {title = string.Empty, description = description});
                }

                // objTag is passed on so DelayedCallBack still reaches TimeCallback.
                UserCache.Instance.GetUserInfo(profileEntity.User.ID, profileEntity.User.Type, LoadUserInfoCallback, false, objTag);
            }
            else
            {
                TimeManager.Instance.GetTime(TimeCallback, objTag);
            }
        }

        private void LoadUserInfoCallback(UserInfo userInfo, object objTag)
        {
            _logger.LogFormat(this, "LoadUserInfoCallback");

            GlobalEvents.GEvents.Report(new GlobalEvents.GE_Common.ConnectToFacebook(), null);
            // Each step checks for a missing profile, user or progress, and the analytics calls
            // are skipped when no user info arrived.
            if (Current != null)
            {
                if (userInfo != null)
                {
                    if (Current.User != null)
                        Current.User.UpdateInfo(userInfo);

                    PermanentSingleton<AnalyticsManager>.Instance.LogUserInfo(userInfo);
                }

                if (Current.GetProgress() != null)
                {
                    var dictionary = new Dictionary<string, string>
                    {
                        {"progress", Current.GetProgress().GetLastLocationLevelProgress().LevelNumber.ToString("D")}
                    };

                    if (userInfo != null)
                    {
                        PermanentSingleton<global::Controller.AnalyticsController>.Instance.LogFacebookLogin(userInfo.ID);
                    }
                }
            }

            // The time fetch and local save happen even when userInfo is null.
            TimeManager.Instance.GetTime(TimeCallback, objTag);
            SaveProfileLocally();
        }

        private void TimeCallback(DateTime dateTime, object o)
        {
            _logger.LogFormat(this, "TimeCallback");
            // Map progress is built from the fetched time before listeners or the callback see the
            // profile.
            _currentProfileManager.Current.CreateMapProgress(dateTime);


            // The tag is either a caller's callback or DelayedCallBack; any other object becomes
            // null through the as-cast and is ignored.
            var callback = o as System.Action<Profile>;
            if (ProfileChanged != null)
                ProfileChanged(Current);
            if (callback != null)
                callback(Current);
        }

        public void ValidateProfileProgress()
        {
            // Does nothing when there is no profile or no progress.
            if (Current != null && Current.GetProgress() != null)
                Current.GetProgress().ValidateLevelProgress();
        }

        /// <summary>
        /// Disposes and unregisters the Play Games manager, returning early if none is registered
        /// or it resolves to null.
        /// </summary>
        void OnDestroy()
        {
            bool exists = ServiceLocator.ServiceLocator.Exist<IPlayGameManager>();
            if (!exists)
                return;

            _playGameManager = ServiceLocator.ServiceLocator.Resolve<IPlayGameManager>();
            if (_playGameManager == null)
                return;

            _playGameManager.Dispose();
            ServiceLocator.ServiceLocator.Unregister<IPlayGameManager>();
        }
    }
}
