using System;
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// Delegate for matches (notifications etc)
    /// </summary>
    /// <param name='match'>Match being passed in.</param>
    public delegate void MatchDelegate(TurnBasedMatch match,
        bool shouldAutoLaunch);
}
