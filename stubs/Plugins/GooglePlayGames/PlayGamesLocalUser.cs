// Stand-in for Google Play Games' local user: not signed in unless a test signed a player in.
using System;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser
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

        public void Authenticate(Action<bool, string> callback)
        {
            Debug.LogFormat("[GPGS stand-in] Authenticate: {0}", authenticated ? "signed in" : "not signed in");
            if (callback != null)
                callback(authenticated, authenticated ? string.Empty : "not signed in");
        }
    }
}
