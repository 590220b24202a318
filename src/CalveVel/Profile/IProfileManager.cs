/*
 * Declares the manager of the current Profile. LoadProfile and ConnectFB both finish through a
 * callback that receives the profile and the tag object passed in. SaveProfileLocaly stores the
 * profile locally.
 */
using System;

using BubbleBirds5.Model.Profile;

namespace CalveVel.Profile {
    public interface IProfileManager {
        BubbleBirds5.Model.Profile.Profile Current { get; }
        /// <summary>
        /// Returns a bool and takes no arguments, so it only inspects state already held by the
        /// manager.
        /// </summary>
        bool IsInitialProfile();
        void LoadProfile( Action<BubbleBirds5.Model.Profile.Profile, object> callback, object tagObj );
        void SaveProfileLocaly();
        void ConnectFB( Action<BubbleBirds5.Model.Profile.Profile, object> callback, object tagObj );
        void SetProfileHandlers( BubbleBirds5.Model.Profile.Profile profile );
    }
}
