// Stand-in for Google Play Games' local user: not signed in unless a test signed a player in.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>
    /// Gives the player id as userName, where Google Play Games gives the display name, and
    /// Authenticate only reports the current sign-in state.
    /// </summary>
    public class PlayGamesLocalUser : ILocalUser
    {
        private readonly PlayGamesPlatform _platform;

        internal PlayGamesLocalUser(PlayGamesPlatform platform)
        {
            _platform = platform;
        }

        internal string SignedInId { get; set; }

        public bool authenticated
        {
            get { return !string.IsNullOrEmpty(SignedInId); }
        }

        public string id
        {
            get { return authenticated ? SignedInId : string.Empty; }
        }

        public string userName
        {
            get { return id; }
        }

        public void Authenticate(Action<bool> callback)
        {
            Authenticate(callback == null ? null : new Action<bool, string>((ok, message) => callback(ok)));
        }

        public void Authenticate(Action<bool, string> callback)
        {
            Debug.LogFormat("[GPGS stand-in] Authenticate: {0}", authenticated ? "signed in" : "not signed in");
            if (callback != null)
                callback(authenticated, authenticated ? string.Empty : "not signed in");
        }
    }
}
