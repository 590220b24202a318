using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;
using CalveVel.Profile.Progress;
using CalveVel.Users;

namespace CalveVel.Profile
{
    /// <summary>
    /// Keeps the player profile on this device: the saved profile is read back on load, and a
    /// fresh default profile is made when none was saved. Changes to the profile are written to
    /// prefs as they happen; SaveProfileLocaly also flushes the prefs to storage.
    /// </summary>
    public class ProfileManager : IProfileManager
    {
        private const string PROFILE_KEY = "LocalProfile";

        private bool _isInitialProfile;

        public BubbleBirds5.Model.Profile.Profile Current { get; private set; }

        public bool IsInitialProfile()
        {
            return _isInitialProfile;
        }

        public void LoadProfile(Action<BubbleBirds5.Model.Profile.Profile, object> callback, object tagObj)
        {
            string saved = ObscuredPrefs.GetString(PROFILE_KEY, string.Empty);
            _isInitialProfile = string.IsNullOrEmpty(saved);
            Current = _isInitialProfile
                ? BubbleBirds5.Model.Profile.Profile.CreateDefault()
                : BubbleBirds5.Model.Profile.Profile.Parse(saved);
            if (_isInitialProfile)
            {
                Current.Currency.GetCurrency("goldCoins").Value = BubbleBirds5.Settings.GameplaySettings.Profile.StartGoldCoinsAmount;
            }

            SetProfileHandlers(Current);
            if (callback != null)
            {
                callback(Current, tagObj);
            }
        }

        public void SaveProfileLocaly()
        {
            if (Current == null)
            {
                return;
            }
            ObscuredPrefs.SetString(PROFILE_KEY, Current.ToJSON().ToString());
            ObscuredPrefs.Save();
        }

        /// <summary>
        /// Signs in to Facebook and, with its token, to the game server, whose session becomes the
        /// Facebook player's; on success the profile's user becomes the Facebook user. The callback
        /// gets the profile either way, so the caller reads the outcome from its user type.
        /// </summary>
        public void ConnectFB(Action<BubbleBirds5.Model.Profile.Profile, object> callback, object tagObj)
        {
            PermanentSingleton<XSFProfileManager>.Instance.InitXsfProfile(result =>
            {
                // The sign-in answers with the Facebook user id.
                string userId = result.ResponseString;
                if (result.ResponseState == HttpResult.ResponseStatesEnum.OK && !string.IsNullOrEmpty(userId))
                {
                    Current.User = User.Create(UserType.Facebook, userId, new UserInfo(userId, string.Empty, 0, GenderType.Unknown));
                    SaveProfileLocaly();
                }
                if (callback != null)
                {
                    callback(Current, tagObj);
                }
            }, null);
        }

        public void SetProfileHandlers(BubbleBirds5.Model.Profile.Profile profile)
        {
            profile.RemovePropertyChangeAction(OnProfilePropertyChanged);
            profile.AddPropertyChangeAction(OnProfilePropertyChanged);
        }

        /// <summary>
        /// Also sends a Facebook player's level points to the server profile as "_points_LEVEL", the
        /// key the server's leaderboards rank; the progress component reports the level's merged
        /// (best) progress.
        /// </summary>
        private void OnProfilePropertyChanged(IProfileComponent component, string propertyName, object value)
        {
            if (Current != null)
            {
                ObscuredPrefs.SetString(PROFILE_KEY, Current.ToJSON().ToString());
                ILevelProgress level = value as ILevelProgress;
                if (level != null && level.Points > 0 && Current.User.Type == UserType.Facebook)
                {
                    PermanentSingleton<XSFProfileManager>.Instance.SetProfileValue(new Dictionary<string, object> { { "_points_" + level.LevelID, level.Points } }, null, null);
                }
            }
        }
    }
}
